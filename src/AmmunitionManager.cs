/*
 * Ammunition holds damage, penetration and an evidence flag for one ammunition type.
 * AmmunitionManager creates an empty dictionary keyed by AmmunitionType and then calls
 * CreateAmmunitionKnowledgeBase from its constructor.
 */
using System.Collections.Generic;
using UnityEngine;

public struct Ammunition {
  public AmmunitionType type;
  public int damage;
  public int penetration;

  public bool technicalEvidence;
  
  
  /// <summary>
  /// The addsfootprints argument is stored in technicalEvidence.
  /// </summary>
  public Ammunition( AmmunitionType type, int damage, int penetration, bool addsfootprints ) {
    this.type = type;
    this.damage = damage;
    this.penetration = penetration;
    this.technicalEvidence = addsfootprints;
  }
}




public class AmmunitionManager
{
    private Dictionary<AmmunitionType, Ammunition> ammunitionKB;

    public AmmunitionManager ()
    {
        this.ammunitionKB = new Dictionary<AmmunitionType, Ammunition>();
        CreateAmmunitionKnowledgeBase();
    }

    /// <summary>
    /// Returns the manager's own dictionary, so any changes callers make are visible to this
    /// manager.
    /// </summary>
    public Dictionary<AmmunitionType, Ammunition> AmmunitionKB {
      get { return ammunitionKB; }
    }

    public void CreateAmmunitionKnowledgeBase (  )
    {
    }
}
