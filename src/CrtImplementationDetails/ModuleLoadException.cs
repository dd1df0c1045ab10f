using System;
using System.Runtime.Serialization;
using System.Security;

namespace CrtImplementationDetails
{
	//
	//  This exception is thrown when a C++ (unmanaged) DLL
	//  fails to load.
	//
	[Serializable()]
	class ModuleLoadException : System.Exception, ISerializable
	{
		/// <summary>
		/// Text for a second exception raised while a module load failure was being handled.
		/// </summary>
		public const String Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

		//
		//  Serialization constructor
		//
		protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		//
		//  Constructor with message and inner exception
		//
		public ModuleLoadException(String message, Exception innerException) : base(message, innerException) { }

		//
		//  Constructor with message
		//
		public ModuleLoadException(String message) : base(message) { }
	}


	//
	//  This exception is thrown when a C++ (unmanaged) DLL
	//  fails to load as well as when an exception thrown 
	//  inside its "handler function" occurs.
	//
	[Serializable()]
	class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		private const String formatString = "\n" +
			"{0}: {1}\n" +
			"--- Start of primary exception ---\n" +
			"{2}\n" +
			"--- End of primary exception ---\n" +
			"\n" +
			"--- Start of nested exception ---\n" +
			"{3}\n" +
			"--- End of nested exception ---\n";
		private Exception nestedException;

		//
		//  Serialization constructor
		//
		protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// The key must match the one written in GetObjectData, or deserializing fails.
			nestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
		}
		//
		//  ModuleLoadExceptionHandlerException Constructor
		//
		public ModuleLoadExceptionHandlerException(  String message,
													 Exception innerException,
													 Exception nestedException)
									   : base(message, innerException)
		{
			NestedException = nestedException;
		}


		public Exception NestedException { get { return nestedException; } set { nestedException = value; } }


		//
		//  ToString
		//
		public override String ToString()
		{
			String innerExceptionText;
			String nestedExceptionText;

			if (InnerException != null)
				innerExceptionText = InnerException.ToString();
			else
				innerExceptionText = String.Empty;
			if (NestedException != null)
				nestedExceptionText = NestedException.ToString();
			else
				nestedExceptionText = String.Empty;

			// Placeholders in order: exception type, message, primary (inner) exception text,
			// nested exception text; missing parts print as empty.
			return String.Format(formatString, GetType(), Message ?? String.Empty, innerExceptionText ?? String.Empty, nestedExceptionText ?? String.Empty);
		}


		//
		//  GetObjectData
		//
		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The base data is written first so Message and InnerException are restored by the
			// base serialization constructor.
			base.GetObjectData(info, context);

			info.AddValue("NestedException", NestedException, typeof(Exception));
		}
	}

}
