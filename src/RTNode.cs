using UnityEngine.UI;


/// <summary>
/// Links a node makes go in connectedNodes. Links made into it are counted in
/// totalOtherConnections.
/// </summary>
public class RTNode : RecursiveTreeNode
{
    //how many connections are made to other nodes NOT counting the other connections made through the starting node
    //exempel: if a child node connects to the parent, both has a connectedNodes count equal to 1, therefore you need this
    //variable that keep track of other connections like this.
    public int totalOtherConnections;
}
