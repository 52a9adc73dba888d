using System.Collections.Generic;
using Lda.Common;
using UnityEngine;

/// <summary>
/// This structure contains the data used to display mission overview and loadout selection.
/// Outfits are read as a comma-separated list of selectable outfits.
/// The descriptions mark a line break as |n.
/// </summary>

public struct MissionSelectionData
{
    public string Name;
    public string Category;
    public List<AgentEnum> Outfits;
    public string Intel;
    public string Location;
    public string Date;
    public string Time;
    public string Description;

    /// <summary>
    /// Fields are set in the same order as the semicolon columns after the level key in the mission
    /// data table.
    /// </summary>
    public MissionSelectionData(string Name, string Category, List<AgentEnum> Outfits, string Intel, string Location, string Date, string Time, string Description)
    {
        this.Name = Name;
        this.Category = Category;
        this.Outfits = Outfits;
        this.Intel = Intel;
        this.Location = Location;
        this.Date = Date;
        this.Time = Time;
        this.Description = Description;
    }
}
