/*
 * Serializable pair of a GameObject and a Component that SpyTagBridge forwards to.
 */
using System;
using UnityEngine;

[Serializable] public class ISpyTaggableComp
{
    [SerializeField] public GameObject bridgedTo;
    [SerializeField] public Component iSpyTaggable;
}
