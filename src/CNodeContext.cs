/*
 * Describes one conversation file that a node structure draws nodes from and manages that file's
 * audio asset bundle. The file is either the structure's own or one pulled in by a reference node.
 * The bundle path is built once and cached. LoadAssetBundle may be called repeatedly until the
 * shared cache reports the bundle resolved; after that the bundle is retained and held until
 * UnloadAssetBundle releases it.
 */
using UnityEngine;

public class CNodeContext
{
    /// <summary>
    /// Context for the structure's own file; its ID 0 matches its slot in the Contexts array.
    /// </summary>
    public CNodeContext(CNodeStructure nodeStructure)
    {
        ID = 0;
        IsReferenced = false;
        LocalID = string.Empty;
        Folder = nodeStructure.Folder;
        Name = nodeStructure.Name;
    }

    public CNodeContext(CNode xmlReferenceNode, int id)
    {
        ID = id;
        IsReferenced = true;
        Folder = xmlReferenceNode.GetParameter(CName.Folder, false).EnumStringValue;
        Name = xmlReferenceNode.GetParameter(CName.XmlName, false).StringValue;
        LocalID = xmlReferenceNode.GetParameter(CName.LocalID, false).StringValue;
    }

    public int ID { get; private set; }
    public bool IsReferenced { get; private set; }

    public string LocalID { get; private set; }

    public string Folder { get; private set; }
    public string Name { get; private set; }

    string _assetBundlePath;
    public string AssetBundlePath
    {
        get
        {
            if(_assetBundlePath == null)
            {
                string path = "ConversationAudio/" + Folder;
                path = path + "/" + Name;
                _assetBundlePath = "file://" + Application.streamingAssetsPath + "/" + path + ".unity3d";
            }
            
            return _assetBundlePath;
        }
    }

    public AssetBundle AudioAssetBundle { get; private set; }

    bool _hasResolved = false;
    public void LoadAssetBundle()
    {
        if (_hasResolved)
        {
            return;
        }

        AssetBundlesCache.LoadAssetBundle(AssetBundlePath);

        if(AssetBundlesCache.HasResolvedAssetBundle(AssetBundlePath))
        {
            _hasResolved = true;
            AudioAssetBundle = AssetBundlesCache.GetAndRetainAssetBundle(AssetBundlePath);
        }
    }

    public bool HasResolvedAssetBundle
    {
        get
        {
            return _hasResolved;
        }
    }

    public void UnloadAssetBundle()
    {
        // Returns early when no bundle is held, so ReleaseAssetBundle is reached only after
        // LoadAssetBundle stored one.
        if (AudioAssetBundle == null)
        {
            return;
        }

        AudioAssetBundle = null;
        _hasResolved = false;
        AssetBundlesCache.ReleaseAssetBundle(AssetBundlePath);
    }

    /// <summary>
    /// Matches on Name and Folder only and ignores LocalID, so two references to the same file
    /// count as the same.
    /// </summary>
    public bool IsSame(CNode xmlReferenceNode)
    {
        return Name == xmlReferenceNode.GetParameter(CName.XmlName, false).StringValue 
            && Folder == xmlReferenceNode.GetParameter(CName.Folder, false).EnumStringValue;
    }
}
