/*
 * Searches the database panel's entries for submitted text. OnSubmit reads the label text, clears
 * previous results and stores in isFound whether FindEntry found anything; ExpandGroups polls that
 * flag. Matching is a case-insensitive substring test: people on name, aliases or affiliations,
 * and locations and groups on name only. Each hit is recorded as its list index and entry type.
 */
using System.Collections.Generic;

using UnityEngine;
//index and type
public struct EntryIndexType
{
    public int index;
    public DbEntryTypes entryType;

    public EntryIndexType(int index, DbEntryTypes entryType)
    {
        this.index = index;
        this.entryType = entryType;
    }
}

public class SearchDatabase : MonoBehaviour
{
    public string search_input;
    public bool isFound;
    public GameObject LabelGO;
    public List<EntryIndexType> storeEntries = new List<EntryIndexType>();
    string blinkingCharacter;

    ShowEntry showEntry;

    void OnSubmit()
    {
        search_input = LabelGO.GetComponent<UILabel>().text;
        storeEntries.Clear();
        // FindEntry appends without clearing, so calls that bypass OnSubmit add to the earlier
        // results.
        isFound = FindEntry(search_input);
    }

    public bool FindEntry( string search_input)
    {
        showEntry = GameObject.FindGameObjectWithTag("DatabasePanel").GetComponent<ShowEntry>();
        for (int i = 0; i < showEntry.peopleEntries.Count; i++)
        {
            string name = showEntry.peopleEntries[i].name.ToLower();
            string knownAliases = showEntry.peopleEntries[i].knownAliases.ToLower();
            string affiliations = showEntry.peopleEntries[i].affiliations.ToLower();
            // An empty search string is contained in every string, so it matches every entry.
            if (name.Contains(search_input.ToLower())
            || knownAliases.Contains(search_input.ToLower())
            || affiliations.Contains(search_input.ToLower()))
            {
                storeEntries.Add(new EntryIndexType(i, DbEntryTypes.People));
            }
        }

        for (int i = 0; i < showEntry.locationEntries.Count; i++)
        {
            string name = showEntry.locationEntries[i].name.ToLower();
            if (name.Contains(search_input.ToLower()))
            {
                storeEntries.Add(new EntryIndexType(i, DbEntryTypes.Location));
            }
        }

        for (int i = 0; i < showEntry.groupEntries.Count; i++)
        {
            string name = showEntry.groupEntries[i].name.ToLower();
            if (name.Contains(search_input.ToLower()))
            {
                storeEntries.Add(new EntryIndexType(i, DbEntryTypes.Group));
            }
        }
        if (storeEntries.Count > 0)
            return true;
        return false;
    }
}
