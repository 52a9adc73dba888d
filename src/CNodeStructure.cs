/*
 * Builds a conversation graph from an XML text asset. LoadAsset parses the asset. LoadNodes
 * collects node and link elements and recursively pulls in each file named by a reference node as
 * a new context. Load then turns links into per-node connection arrays and finally derives
 * metadata. CNodeStructureMeta scans the finished nodes for the conversation type, its
 * participants, its flags and its starting nodes. Node IDs and context IDs are indexes into Nodes
 * and Contexts, so lookups and Connections use plain array slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Linq;

public class CNodeStructure
{
    public CNodeStructure(int id)
    {
        ID = id;
    }

    public string Name { get; private set; }

    public string Folder { get; private set; }

    public int ID { get; private set; }
    public CNodeContext[] Contexts { get; private set; }
    /// <summary>
    /// Valid only after Load; slot 0 is the context for this structure's own file.
    /// </summary>
    public CNodeContext DefaultContext { get { return Contexts[0]; } }
    public CNodeStructureMeta Meta { get; private set; }
    public CNode[] Nodes { get; private set; }
    public CNodeConnection[][] Connections { get; private set; }

    /// <summary>
    /// Maps a reference node's LocalID to the index of the context it loaded or reused; a repeated
    /// LocalID overwrites the earlier entry.
    /// </summary>
    Dictionary<string, int> _localIDToContextID = new Dictionary<string, int>();
    public CNodeContext GetContextByLocalID(string localID)
    {
        if(_localIDToContextID.ContainsKey(localID) == false)
        {
            return null;
        }

        return Contexts[_localIDToContextID[localID]];
    }

    public CNodeStructure LoadAsset(TextAsset asset, string folder)
    {
        Name = asset.name;
        // Only the last path segment is kept, so "Conversations/Act1" gives Folder "Act1".
        Folder = folder.Split(new char[]{'/'}).Last();

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(asset.text);

        Load(xmlDoc.DocumentElement.ChildNodes);

        return this;
    }

    private XmlNodeList GetNodeListFromContext(CNodeContext context)
    {
        // Referenced files load from Resources under Conversations/<Folder>/<Name>; a missing
        // asset yields null, and the caller then skips it.
        string resourcePath = "Conversations" + "/" +  context.Folder + "/" + context.Name;
        TextAsset asset = Resources.Load<TextAsset>(resourcePath);

        if(asset == null)
        {
            return null;
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(asset.text);
        return xmlDoc.DocumentElement.ChildNodes;
    }

    private void LoadNodes(XmlNodeList nodeList, List<CNode> nodes, List<CNodeLink> links, List<CNodeContext> contexts, int contextID)
    {
        List<CNode> localNodes = new List<CNode>();
        List<CNodeLink> localLinks = new List<CNodeLink>();
        foreach (XmlNode node in nodeList)
        {
            if (CNode.IsValidNode(node))
            {
                // The ID counts every node loaded so far plus this file's earlier ones. Each
                // file's nodes are appended before any recursion, so IDs run 0, 1, 2 and so on and
                // equal each node's index in Nodes.
                int globalID = nodes.Count + localNodes.Count;
                CNode cNode = new CNode(node, this, globalID, contextID);
                localNodes.Add(cNode);
            }
            else if (CNodeLink.IsValidLinkNode(node))
            {
                CNodeLink link = new CNodeLink(node, this);
                localLinks.Add(link);
            }
        }

        nodes.AddRange(localNodes);
        links.AddRange(localLinks);

        var referencedNodes = localNodes.Where((n) => { return n.TypeName == CName.XmlReference; });
        foreach (var nRefNode in referencedNodes)
        {
            var context = new CNodeContext(nRefNode, contexts.Count); 
            // A file whose Name and Folder match an existing context, the root file included, is
            // not loaded again. Its LocalID is mapped to the existing context instead, which also
            // stops files that refer back to each other from recursing without end.
            var potentialContext = contexts.FirstOrDefault((ctx) => { return ctx.Name == context.Name && ctx.Folder == context.Folder; });
            if (potentialContext != null)
            {
                _localIDToContextID[context.LocalID] = potentialContext.ID;
            }
            else
            {
                //load new context
                XmlNodeList newNodeList = GetNodeListFromContext(context);
				if (newNodeList != null) 
                {
					contexts.Add (context);
					_localIDToContextID [context.LocalID] = context.ID;
					// Recurses depth-first with the new context's ID, which is also its index in
					// contexts, so the referenced file's nodes are tagged with that context.
					LoadNodes (newNodeList, nodes, links, contexts, context.ID);
				} 
                else 
                {
					Debug.LogError ("Failed to load external xml " + context.Folder + "/" + context.Name + ", skipping.");
				}
            }
        }
    }

    void Load(XmlNodeList nodeList)
    {
        List<CNode> nodes = new List<CNode>();
        List<CNodeLink> links = new List<CNodeLink>();
        List<CNodeContext> contexts = new List<CNodeContext>();
        // The root context goes in first so it gets index 0, and the top-level nodes load with
        // context 0.
        contexts.Add(new CNodeContext(this));

        LoadNodes(nodeList, nodes, links, contexts, 0);

        Contexts = contexts.ToArray();
        Nodes = nodes.ToArray();

        // One slot per node, left null for nodes without connections until the conversion below.
        List<CNodeConnection>[] connections = new List<CNodeConnection>[nodes.Count];
        // ToDictionary throws if two loaded nodes share a Guid.
        Dictionary<string, CNode> nodeGuidToCNode = nodes.ToDictionary(n => n.Guid);
        //Step.2: create connections for nodes with links
        foreach (var link in links)
        {
            // Links with either end outside the loaded nodes are dropped without error.
            if (nodeGuidToCNode.ContainsKey(link.Node1Guid) == false)
            {
                continue;
            }

            if (nodeGuidToCNode.ContainsKey(link.Node2Guid) == false)
            {
                continue;
            }

            CNode originNode = nodeGuidToCNode[link.Node1Guid];
            CNode destNode = nodeGuidToCNode[link.Node2Guid];

            // Each link becomes two connections: one from node1 through connector1, and one back
            // from node2 through connector2, so both nodes can follow it.
            CNodeConnection connection = new CNodeConnection(originNode, destNode, link.Connector1Guid);
            CNodeConnection outConnection = new CNodeConnection(destNode, originNode, link.Connector2Guid);

            AddConnection(connection, connections);
            AddConnection(outConnection, connections);
        }

        // Nodes without connections get an empty array, so Connections[id] is never null.
        Connections = connections.Select((List<CNodeConnection> c) => { return c != null ? c.ToArray() : new CNodeConnection[]{}; }).ToArray();

        // Built last because the meta scan reads Nodes and each node's Context.
        Meta = new CNodeStructureMeta(this);
    }

    private void AddConnection(CNodeConnection connection, List<CNodeConnection>[] connections)
    {
        // Uses Origin.ID as the array slot, which matches the node's index as assigned in
        // LoadNodes.
        int selfIndex = connection.Origin.ID;

        if (connections[selfIndex] == null)
        {
            connections[selfIndex] = new List<CNodeConnection>();
        }

        connections[selfIndex].Add(connection);
    }
}

/// <summary>
/// Classifies a loaded structure and gathers what playback needs from its nodes.
/// </summary>
public class CNodeStructureMeta
{
    public enum StructureType 
    {
        Unknown,
        ConversationCinematic,
        ConversationOverheard,
        RadioMessage,
        AIBark,
    }

    public enum TimeUnit //this is the time unit used for the related times in the conversation
    {
        Milliseconds,
        Seconds
    }
    
    public CNodeStructureMeta(CNodeStructure structure)
    {
        // Player is always a participant; speakers and listeners other than Katya are added as
        // they are found.
        HashSet<string> Participants = new HashSet<string>() { { "Player" } };
        ParsingTimeUnit = TimeUnit.Seconds;

        foreach(var node in structure.Nodes)
        {
            // Info nodes count only in the structure's own file; those in referenced files fall
            // through and are scanned like any other node.
            if(node.Context.IsReferenced == false)
            {
                if(node.TypeName == CName.ConversationInfo)
                {
                    // If there are several root ConversationInfo nodes, the last one's flags win.
                    IsProximityTriggered = node.GetParameter(CName.ProximityTriggered, false).BoolValue;
                    RequiresLOS = node.GetParameter(CName.RequiresLOS, false).BoolValue;
                    OnlyPlayOnce = node.GetParameter(CName.OnlyPlayOnce, false).BoolValue;
                    ShowCinematicForHacker = node.GetParameter(CName.ShowCinematicForHacker, false).BoolValue;
                    // Info nodes skip type resolution and participant collection, whereas an
                    // OnAbort node falls through to both.
                    continue;
                }
                else if(node.TypeName == CName.ParsingInfo)
                {
                    // An empty TimeUnit gives default(TimeUnit), which is Milliseconds rather than
                    // the Seconds set above.
                    ParsingTimeUnit = node.GetParameter(CName.TimeUnit, false).AsEnumValue<TimeUnit>();
                    continue;
                }
                else if(node.TypeName == CName.OnAbort)
                {
                    OnAbortNode = node;
                }
            }

            ResolveTypeWithNode(node);

            CNodeParameter speaker = node.GetParameter(CName.Speaker, true);
            CNodeParameter listener = node.GetParameter(CName.Listener, true);

            if (speaker != null && speaker.EnumValue != CName.Katya && Participants.Contains(speaker.EnumStringValue) == false)
            {
                Participants.Add(speaker.EnumStringValue);
            }

            if (listener != null && listener.EnumValue != CName.Katya && Participants.Contains(listener.EnumStringValue) == false)
            {
                Participants.Add(listener.EnumStringValue);
            }
        }

        ParticipantBindNames = Participants.ToArray();

        // Cinematic and overheard conversations start only from root Start nodes, while radio and
        // bark starts may also come from referenced files. For Unknown, StartingNodes stays null.
        if(Type == StructureType.ConversationCinematic || Type == StructureType.ConversationOverheard)
        {
            StartingNodes = structure.Nodes.Where((n) => { return n.Context.IsReferenced == false && n.TypeName == CName.Start; }).ToArray();
        }
        else if(Type == StructureType.RadioMessage)
        {
            StartingNodes = structure.Nodes.Where((n) => { return n.TypeName == CName.StartRadioMessage; }).ToArray();
        }
        else if(Type == StructureType.AIBark)
        {
            StartingNodes = structure.Nodes.Where((n) => { return n.CategoryName == CName.AIBarks; }).ToArray();
            BarkBindName = ParticipantBindNames.FirstOrDefault((bn) => { return bn != "Player"; }); //first bind name that is not Player (ie assume bark has participant other than player)
            // When Player is the only participant, the bark binds to Player.
            if(string.IsNullOrEmpty(BarkBindName))
            {
                BarkBindName = "Player";
            }
        }
    }

    public StructureType Type { get; private set;}
    bool _isProximityTriggered;
    public bool IsProximityTriggered { get {return _isProximityTriggered;} private set{ _isProximityTriggered = value;} }

    public bool RequiresLOS { get; private set; }

    bool _onlyPlayOnce;
    public bool OnlyPlayOnce { get { return _onlyPlayOnce; } private set { _onlyPlayOnce = value; } }

    public bool ShowCinematicForHacker { get; private set; }
    public string[] ParticipantBindNames { get; private set; }
    public string BarkBindName { get; private set; }

    public TimeUnit ParsingTimeUnit { get; private set; }
    public CNode[] StartingNodes { get; private set; }
    
    public CNode OnAbortNode { get; private set; }

    void ResolveTypeWithNode(CNode node)
    {
        // Cinematic is final: once a camera node has been seen, no later node changes the type.
        if(Type == StructureType.ConversationCinematic)
        {
            return;
        }

        // Camera nodes set Cinematic even from referenced files and even after another type was
        // chosen.
        if(node.CategoryName == CName.Camera)
        {
            Type = StructureType.ConversationCinematic;
        }

        if(node.Context.IsReferenced)
        {
            return;
        }

        // For root nodes the first type found sticks, though a later camera node still overrides
        // it.
        if(Type != StructureType.Unknown)
        {
            return;
        }

        /////only set for non referenced nodes////

        if(node.TypeName == CName.Start)
        {
            Type = StructureType.ConversationOverheard;
        }

        if(node.TypeName == CName.StartRadioMessage)
        {
            Type = StructureType.RadioMessage;
        }

        // Within one node the checks run in order, so a Start node that is also in the AIBarks
        // category ends up as AIBark.
        if(node.CategoryName == CName.AIBarks)
        {
            Type = StructureType.AIBark;
        }
    }
}
