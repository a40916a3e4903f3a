/*
 * A CObject that carries a network identifier and a value, which defaults to 1.
 */
using UnityEngine;

public class CNetworkCoin : CObject {
    public int networkID;
    public int networkValue = 1;
}
