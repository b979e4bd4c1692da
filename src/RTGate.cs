using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A gate that owns a chunk of RTNodes and links them into the tree, both to its own links and to
/// each other.
/// </summary>
public class RTGate : RecursiveTreeNode
{
    public List<RTNode> nodeChunk = new List<RTNode>();
    public List<RTNode> nodesConnectedToMe = new List<RTNode>();
    void Start()
    {
        // Cached once at Start, so every x comparison below uses the gate's position at that
        // moment.
        positionInCanvas = GetPositionInCanvas(this);
    }

    ///<summary>
    ///Clears destroys all the nodes that are direct children of the gate as well as the nodes inside the node chunk.
    ///</summary>
    public void ClearLists()
    {
        // Destroy is deferred to the end of the frame, so childCount stays fixed and the index
        // stays valid during the loop.
        for (int i = 0 ; i < transform.childCount ; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
        nodeChunk.Clear();
        lines.Clear();
        connectedNodes.Clear();
        nodesConnectedToMe.Clear();
    }
    public void DestroyOutOfRangeNodes()
    {
        // Removes chunk nodes left of the gate. i-- keeps the index on the element that RemoveAt
        // shifted down.
        for (int i = 0 ; i < nodeChunk.Count ; i++)
        {
            if (nodeChunk[i].positionInCanvas.x < positionInCanvas.x)
            {
                for (int j = 0 ; j < nodeChunk[i].transform.childCount ; j++)
                {
                    // SetParent detaches the child at once, so j-- keeps reading index 0 until the
                    // node is empty. The children then outlive the node.
                    nodeChunk[i].transform.GetChild(j).SetParent(nodeChunk[i].transform.parent);
                    j--;
                }
                Destroy(nodeChunk[i].gameObject);
                nodeChunk.RemoveAt(i);
                i--;
            }
        }
    }
    ///<summary>Adds the nodes closest to this gate with the specified linkToFront value.
    ///<para/>linkToFront-> Should the gate link to the front(right side) nodes, or the back(left sight) nodes. </summary>
    public void LinkToNodes(List<RTNode> nodeChunk, bool linkToFront)
    {
        // Keeps the two nodes nearest by x only. secondClosestDistance starts above closestDistance
        // so the first node goes to slot 0. Example: distances 5, 3, 8 give [3, 5]. Nodes 10000 or
        // more away are never picked.
        RTNode[] closestNodes = new RTNode[2] { null, null };

        float closestDistance = 10000f;
        float secondClosestDistance = 20000f;
        foreach (RTNode node in nodeChunk)
        {
            if (node == null) continue;

            float dist;
            if (linkToFront)
            {
                dist = node.positionInCanvas.x - positionInCanvas.x;
            }
            else
            {
                dist = positionInCanvas.x - node.positionInCanvas.x;
            }

            if (dist < closestDistance) //closest
            {
                closestNodes[1] = closestNodes[0];
                closestNodes[0] = node;

                secondClosestDistance = closestDistance;
                closestDistance = dist;
            }

            else if (dist < secondClosestDistance) //second cloests
            {
                closestNodes[1] = node;
                secondClosestDistance = dist;
            }

        }

        //create connection
        foreach (RTNode node in closestNodes)
        {
            if (node == null) continue;
            // Links always point left to right. A back node points at the gate and is recorded in
            // nodesConnectedToMe. A front node is pointed at by the gate.
            if (!linkToFront)
            {
                node.connectedNodes.Add(this);
                nodesConnectedToMe.Add(node);
            }
            else
                connectedNodes.Add(node);
        }
    }
    ///<summary>Links all the nodes in the gates node chunk to each other, ensuring that every node has an input and an output.</summary>
    public void LinkNodesInChunk()
    {
        // loops through each node in the nodeChunk
        foreach (RTNode nodeA in nodeChunk)
        {
            //makes sure a node doesn't connect more than once (might already be a connection from another node trying to connect to it)
            if (nodeA == null) continue;
            // First pass: each node that has no outgoing link gets one, to the nearest node
            // strictly to its right.
            if (nodeA.connectedNodes.Count >= 1) continue;

            RTNode closestNode = null;
            float distance = 10000f;

            foreach (RTNode nodeB in nodeChunk)
            {
                if (nodeB == null) continue;
                if (nodeB == nodeA) continue;
                // Nodes the gate already links to are never chosen as targets here.
                if (connectedNodes.Contains(nodeB)) continue;

                bool aIsBehindB = nodeB.positionInCanvas.x > nodeA.positionInCanvas.x;

                if (!aIsBehindB) continue;

                float distNodeToNode = Vector3.Distance(nodeA.positionInCanvas, nodeB.positionInCanvas);

                if (distNodeToNode < distance)
                {
                    closestNode = nodeB;
                    distance = distNodeToNode;
                }
            }

            if (closestNode != null)
            {
                nodeA.connectedNodes.Add(closestNode);
                // totalOtherConnections counts incoming links. The second pass uses it to find
                // nodes that still have no input.
                closestNode.totalOtherConnections++;
            }
        }

        foreach (RTNode nodeB in nodeChunk)
        {
            if (nodeB == null) continue;
            // Second pass: each node with no incoming link gets one, from the nearest node at the
            // same x or to its left.
            if (nodeB.totalOtherConnections >= 1) continue;

            RTNode closestNode = null;
            float distance = 10000f;

            foreach (RTNode nodeA in nodeChunk)
            {
                if (nodeA == null) continue;
                if (nodeA == nodeB) continue;

                bool doesConnect = false;
                for (int i = 0 ; i < nodeA.connectedNodes.Count ; i++) //means the nodes already connects to the nodeB in the parent loop
                {
                    if (nodeB.connectedNodes.Contains(nodeA))
                    {
                        doesConnect = true;
                    }
                }
                if (doesConnect) continue;
                if (nodeB.connectedNodes.Contains(nodeA)) continue;
                if (nodeA.connectedNodes.Contains(nodeB)) continue;

                if (nodeA.positionInCanvas.x > nodeB.positionInCanvas.x)
                    continue;

                float distNodeToNode = Vector3.Distance(nodeB.positionInCanvas, nodeA.positionInCanvas);

                if (distNodeToNode < distance)
                {

                    closestNode = nodeA;
                    distance = distNodeToNode;
                }

            }

            if (closestNode != null)
            {
                closestNode.connectedNodes.Add(nodeB);
                nodeB.totalOtherConnections++;
            }

        }


    }
    /// <summary>
    /// Drops links between two nodes that are both linked to the gate on the same side. The
    /// decrement keeps the incoming counts in step.
    /// </summary>
    public void RefreshLinks()
    {
        foreach (RecursiveTreeNode a in connectedNodes)
        {
            foreach (RTNode b in connectedNodes)
            {
                if (b != a && a.connectedNodes.Contains(b))
                {
                    b.totalOtherConnections--;
                    a.connectedNodes.Remove(b);
                }
            }
        }
        foreach (RTNode a in nodesConnectedToMe)
        {
            foreach (RTNode b in nodesConnectedToMe)
            {
                if (b != a && a.connectedNodes.Contains(b))
                {
                    b.totalOtherConnections--;
                    a.connectedNodes.Remove(b);
                }
            }
        }
    }

    ///<summary>Adds a LineRenderer between all the links in the connectedNodes list.</summary>
    public void AddLinesToLinks()
    {
        // Each line is parented to the node it starts from and stored in that node's lines. The
        // "Line" resource must carry a LineRenderer.
        foreach (RTNode node in nodeChunk)
        {
            foreach (RecursiveTreeNode connection in node.connectedNodes)
            {
                LineRenderer line = Instantiate(Resources.Load("Line") as GameObject, node.transform).GetComponent<LineRenderer>();

                line.SetPosition(0, node.transform.position);
                line.SetPosition(1, connection.transform.position);

                node.lines.Add(line);
            }
        }
        foreach (RecursiveTreeNode connection in connectedNodes)
        {
            LineRenderer line = Instantiate(Resources.Load("Line") as GameObject, transform).GetComponent<LineRenderer>();

            line.SetPosition(0, transform.position);
            line.SetPosition(1, connection.transform.position);

            lines.Add(line);
        }
    }
}
