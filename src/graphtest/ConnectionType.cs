namespace graphtest
{
    /// <summary>
    /// How a GraphConnection may be crossed. A and B are its cellA and cellB. Locked connections
    /// open for keys when the player enters one of their cells; the *_BecomesBidirectional kinds
    /// are one-way until the player crosses them, then two-way.
    /// </summary>
    public enum ConnectionType
    {
        Bidirectional,
        Locked,
        AtoB,
        BtoA,
        AtoB_BecomesBidirectional,
        BtoA_BecomesBidirectional
    }
}
