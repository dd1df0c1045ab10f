/*
 * Keeps one process-wide stack of EventHandler callbacks and runs them when the application domain
 * unloads or the process exits. The static constructor creates the shared lock and the only
 * instance, and that instance subscribes its unload method to both events. AddHandler pushes under
 * that lock. The unload method takes the same lock and invokes each handler newest first, because
 * a Stack enumerates from its top.
 */
using System ;
using System.Collections ;
using System.Runtime.CompilerServices ;
using System.Runtime.ConstrainedExecution ;
using System.Security ;
using System.Threading ;

namespace CrtImplementationDetails
{
	internal class ModuleUninitializer : System.Collections.Stack
	{
		private static object @lock;
		internal static ModuleUninitializer _ModuleUninitializer;
		[SecuritySafeCritical]
		internal void AddHandler(System.EventHandler handler)
		{
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				// lockTaken lets the finally block call Exit only when Enter really acquired the
				// lock.
				Monitor.Enter(@lock, ref lockTaken);
				RuntimeHelpers.PrepareDelegate(handler);
				this.Push(handler);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(@lock);
				}
			}
		}
		[SecurityCritical]
		static ModuleUninitializer()
		{
			CrtImplementationDetails.ModuleUninitializer.@lock = new object();
			CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer = new CrtImplementationDetails.ModuleUninitializer();
		}
		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			System.EventHandler handler = new System.EventHandler(this.SingletonDomainUnload);
			System.AppDomain.CurrentDomain.DomainUnload += handler;
			System.AppDomain.CurrentDomain.ProcessExit += handler;
		}
		[PrePrepareMethod, SecurityCritical]
		private void SingletonDomainUnload(object source, System.EventArgs arguments)
		{
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(@lock, ref lockTaken);
				// Handlers run with the lock held, so a concurrent AddHandler waits until the
				// whole run ends.
				IEnumerator enumerator = GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						((System.EventHandler)(enumerator.Current)).Invoke(source, arguments);
					}
				}
				finally
				{
					IDisposable disposable;
					if ((disposable = enumerator as IDisposable) != null)
					{
						disposable.Dispose();
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(@lock);
				}
			}
		}
	}
}
