using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData
{
  /// <summary>
  /// Orders strings so that runs of digits compare by their numeric value, not character by
  /// character.
  /// </summary>
  public class RrxStringLogicalComparer
  {
      // Compares two strings considering prefix numbers, e.g.
      //   "1Front center", "2Front center", "1Sample 1", "1Sample 10"   ensure this order
      public static int Compare(string s1, string s2)
      {
          // Null sorts before empty, and empty sorts before any non-empty string.
          if (s1 == null && s2 == null)
              return 0;
          if (s1 == null)
              return -1;
          if (s2 == null)
              return 1;

          if (s1.Equals(string.Empty) && s2.Equals(string.Empty))
              return 0;
          if (s1.Equals(string.Empty))
              return -1;
          if (s2.Equals(string.Empty))
              return 1;

          // A string that starts with a letter or digit sorts after one that starts with a symbol
          // or space.
          bool s1IsDigit = Char.IsLetterOrDigit(s1, 0) ;
          bool s2IsDigit = Char.IsLetterOrDigit(s2, 0) ;


          if (s1IsDigit && !s2IsDigit)
              return 1;
          if (!s1IsDigit && s2IsDigit)
              return -1;

          int index1 = 0, index2 = 0 , result;
          while (true)
          {
              bool s1IsDigit1 = Char.IsDigit(s1, index1) ;
              bool s1IsDigit2 = Char.IsDigit(s2, index2) ;
              
              if (!s1IsDigit1 && !s1IsDigit2)
              {
                  bool bIsLetterS1 = Char.IsLetter(s1, index1) ;
                  bool bIsLetterS2 = Char.IsLetter(s2, index2) ;
                  if (bIsLetterS1)
                  { 
                      if (bIsLetterS2)
                      {
                          // Letters are compared ignoring case; for "a" and "B", 'a' < 'b' gives
                          // -1.
                          result = Char.ToLower(s1[index1]).CompareTo(Char.ToLower(s2[index2]));
                          if (result != 0)
                          {
                              break;
                          }
                      }
                      else
                      {
                          // At the same position a letter sorts after a non-letter, non-digit
                          // character.
                          return 1;
                      }
                  }
                  else
                  {
                      if (bIsLetterS2)
                          return -1;
                      result = s1[index1].CompareTo(s2[index2]);
                      if (result != 0)
                      {
                          return result;
                      }
                  }
              }
              else if (s1IsDigit1 && s1IsDigit2)
              {
                  // Compares the whole digit run at once and moves both indexes to its last digit,
                  // so the increments below step past the number.
                  int result2 = CompareNum(s1, ref index1, s2, ref index2);
                  if (result2 != 0)
                  {
                      return result2;
                  }
              }
              else if (s1IsDigit1)
              {
                  // At the same position a digit sorts before a non-digit character.
                  return -1;
              }
              else
              {
                  return 1;
              }
              ++index1;
              ++index2;
              // When one string runs out first it sorts first, e.g. "Sample" before "Sample1".
              if (index1 >= s1.Length && index2 >= s2.Length)
                  return 0;
              if (index1 >= s1.Length)
                  return -1;
              if (index2 >= s2.Length)
                  return 1;
          }
          // Reached only through the break, which means the letters differed; result holds their
          // case-insensitive order.
          return result ;
      }

      // Compare two strings as numbers. This method is static, as it must not access
      // any members, but are candidates for optimization if it should ever
      // become time critical. The code also makes no attempt to protect against
      // buffer overruns. This is assumed to have been done by the caller.
      static int CompareNum(string s1, ref int i1, string s2, ref int i2)
      {
          // Find the first non-zero characters or the non-matching characaters
          int begin1 = i1; int begin2 = i2;
          int nonZeroStart1 = begin1 ; int nonZeroStart2 = begin2 ;
          int end1 = begin1 ; int end2 = begin2 ;
          int size1, size2, result ;


          // Find the last character and position of the numbers characters in the strings
          ScanNumEnd(s1, begin1, ref end1, ref nonZeroStart1);
          // Both indexes must start on a digit; the caller checks this before calling.
          ScanNumEnd(s2, i2, ref end2, ref nonZeroStart2);

          // Continue searching after last numeric character
          i1 = end1 - 1 ;
          i2 = end2 - 1 ;

          // if one string has more digits than another the number with
          // more digits is larger if leading zeroes are ignored
          size1 = end1 - nonZeroStart1;
          size2 = end2 - nonZeroStart2;
          if (size1 < size2)
          {
              return -1;
          }
          if (size1 > size2)
          {
              return 1;
          }

          // Compare digits - must be same amount of digits
          for (int j1= nonZeroStart1, j2= nonZeroStart2; j1 <= i1; ++j1, ++j2)
          {
              result = s1[j1].CompareTo(s2[j2]);
              if (result != 0)
              {
                  return result;
              }
          }

          // Digits are equal - check if extra leading zeroes on one side
          result = (end1 - begin1) - (end2 - begin2);
          if (result == 0)
          {
              return 0;  // Same size (with leading zeroes)
          }
          else
          {
              int sign = -1 ;
              if (result < 0)
                  sign = -sign ;
              return sign ;
          }
      }

      // Utility routine for CompareNum()
      // Input: s - string to scan
      //        start - start position of numeric scanning
      // Output: end - position of last numeric digit
      //         nzStart - start position of non-zero numeric digits (using same end of numeric digits as 'end')
      static void ScanNumEnd(string s, int start, ref int end, ref int nzStart)
      {
          // end ends one past the last digit. For "0120", nzStart stops at the '1' and end = 4.
          nzStart = start;
          end = start;
          bool countZeros = true;
          if (Char.IsDigit(s, start))
          {
              do
              {
                  // Count leading zeroes
                  if (countZeros && s[end] == '0')
                  {
                      ++nzStart;
                  }
                  else
                  {
                      countZeros = false ;
                  }
                  ++end;
              } while ((end < s.Length && Char.IsDigit(s, end)));
          }
      }
  }

namespace RrxProperties
{
  public class RrxPropertyString : RrxPropertyBase
  {
      public RrxPropertyString()
      {
      }
      /// <summary>
      /// Validates a new text against the last valid value. Non-string input returns
      /// kNullReference, and a validation failure puts the current value back into the control.
      /// </summary>
      public override ResultStatus validate(object value)
      {
          ResultStatus status          = ResultStatus.kOk;
          string newValue = value as string ;
          RrxPropertyValue prvPropValue = Value;
          string prvValue ;
          object input                  = null   ;
          if (prvPropValue == null)
              return ResultStatus.kNullReference;

          if ( newValue == null )
          {
            GC.KeepAlive(this);
            return ResultStatus.kNullReference;
          }

          // validation against current value (last valid) ensures that the control is always
          // filled with a valid value and we do not need additional code to reset the content
          // of the control in the context of a validation failure
          status = mValidationArray.validate( newValue, ref input ) ;
          if (status != ResultStatus.kOk)
          {
              setValueToControl( prvPropValue.ValueCurrent );
              GC.KeepAlive(this);
              return status;
          }

          prvValue = prvPropValue.ValueCurrent as string ;
          if ( prvValue == null )
          {
              GC.KeepAlive(this);
              return ResultStatus.kParameterNotInitialized ;
          }

          // Base validation runs only when the text differs by an ordinal compare, so re-entering
          // the same text never marks the property modified.
          if ( prvValue.CompareTo( newValue ) != 0 )
          {
              status = ( base.validate( newValue ) );
              if (status != ResultStatus.kOk)
                  return status ;
          }
          return status ;
      }

      public override ResultStatus connectToControl( Control control )
      {
          ResultStatus status = base.connectToControl( control ) ;
          RrxPropertyValue value = Value ;
          if (value == null)
              return ResultStatus.kNullReference;

          if ( status != ResultStatus.kOk )
              return status ;
          status = setValueToControl(value.ValueCurrent) ;
          GC.KeepAlive(this);
          return status ;
      }

      public override ResultStatus setValueToControl( object value ) // :RrxProperty
      {  
          string text = value as string ;
          if ( text == null )
          {
            GC.KeepAlive(this);
            return ResultStatus.kNullReference;
          }
          if ( mControl == null )
              return ResultStatus.kNullReference;

          return base.setValueToControl(text);
      }

      /// <summary>
      /// A non-string first argument always returns -1; a null second argument gives 1 through the
      /// comparer's null ordering.
      /// </summary>
      public override int compareValues( object data1, object data2 )
      {
        string s1 = data1 as string ;
        if ( s1 == null )
        {
            GC.KeepAlive(this);
            return -1;
        }
        string s2 = data2 as string ;

        int ret = RrxStringLogicalComparer.Compare( s1, s2 ) ;
        GC.KeepAlive(this);
        return ret;
      }
      public static RrxPropertyString createProperty( string name,
                                                      RrxPropertyArray properties,
                                                      int index,
                                                      [MarshalAs (UnmanagedType.U1)] bool multiEdit )
      {
          if ( name == null )
              return null ;
          if ( properties == null )
              return null ;

          RrxPropertyString prop = properties.get(name) as RrxPropertyString ;
          if ( prop == null )
          {
              prop = new RrxPropertyString() ;
              if ( prop == null )
                  return null ;
              prop.msName = name ;
              prop.mnIndex = index ;
              prop.msControlName = name ;
              prop.mbMultiEdit = multiEdit ;
              properties.add(prop);
          }

          return prop ;
      }
      // must be called after the properties are initialized (call validate)
      public static ResultStatus getPropertyValue( ref string value, string name, RrxPropertyArray properties )
      {
          if (name == null)
              return ResultStatus.kNullReference;
          if (properties == null)
              return ResultStatus.kNullReference;

          RrxPropertyString prop = properties.get(name) as RrxPropertyString;
          if ( prop == null )
              return ResultStatus.kNullReference ;

          if ( prop.Value != null && prop.Value[PropertyStatus.kModified])
          {
              string str = prop.Value.ValueCurrent as string ;
              value = str ;
              return str == null ? ResultStatus.kNullReference : ResultStatus.kOk;
          }
          return ResultStatus.kNotModified ;
      }
      /// <summary>
      /// Runs RrxUtilDb.getMaxIndex over the string value of every entry, starting from 0. Only the
      /// status of the last call made is returned.
      /// </summary>
      public ResultStatus getMaxIndex(string matchStr, ref int maxIndex)
      {
          int count = mValues.size();
          int i = 0;
          ResultStatus status = ResultStatus.kOk ;
          if (matchStr == null)
          {
              GC.KeepAlive(this);
              return ResultStatus.kNullReference;
          }
          maxIndex = 0;
          if (0 < count)
          {
              do
              {
                  RrxPropertyValue it = mValues.getAt(i) as RrxPropertyValue ;
                  if ( it != null )
                  {
                      string name = it.ValueCurrent as string ;
                      if ( name != null )
                      {
                          status = RrxUtilDb.getMaxIndex(name, matchStr, ref maxIndex) ;
                      }
                  }
                  ++i;
              } while (i < count);
          }
          GC.KeepAlive(this);
          return status ;
      }
      protected override void Dispose(bool disposing)
      {
          if (disposing)
          {
              try
              {
              }
              finally
              {
                  base.Dispose(true) ;
              }
          }
          else
              base.Dispose( false );
      }
  }
}
}
