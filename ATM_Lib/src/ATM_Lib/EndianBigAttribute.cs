/*
 * Field-only marker attribute with no members, named for big-endian byte order.
 */
using System;

namespace ATM_Lib
{
  [AttributeUsage(AttributeTargets.Field)]
  public class EndianBigAttribute : Attribute
  {
  }
}
