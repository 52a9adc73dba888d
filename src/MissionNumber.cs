/*
 * Field-only attribute that attaches an integer to a field; the constructor stores its argument
 * unchanged in Value.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field)]
public class MissionNumber : Attribute
{
  public const int NOT_UNIQUE_ID = -1;

  public MissionNumber(int lvlNr) 
  {
    this.Value = lvlNr;
  }
  public int Value { get; set; }
}
