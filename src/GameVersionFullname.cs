/*
 * Field-only attribute that stores a full name string, which is read back through the settable
 * Value property.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field)]
class GameVersionFullname : Attribute
{
  public GameVersionFullname(string fullName) 
  {
    this.Value = fullName;
  }
  public String Value { get; set;}
}
