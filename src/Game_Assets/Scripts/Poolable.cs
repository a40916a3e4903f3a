/*
 * Base for pooled components; PoolManager.make calls resetPoolable when it reuses an instance.
 */
using UnityEngine;

public class Poolable : MonoBehaviour
{
    
    public virtual void resetPoolable(){

    }
}
