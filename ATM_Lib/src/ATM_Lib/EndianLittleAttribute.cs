/*
 * Field-only marker attribute with no members, named for little-endian byte order.
 */
using System;

namespace ATM_Lib
{
  [AttributeUsage(AttributeTargets.Field)]
  public class EndianLittleAttribute : Attribute
  {
  }
}
