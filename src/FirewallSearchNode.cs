/*
 * Pairs a network view icon with a visited flag used while searching the icons.
 */
using UnityEngine;

public class FirewallSearchNode
{
    public NetworkViewIconInfo node;
    public bool visited;

    public FirewallSearchNode(NetworkViewIconInfo node, bool isVisited)
    {
        this.node = node;
        visited = isVisited;
    }
}
