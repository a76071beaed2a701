/*
 * Recycles MonoBehaviour instances. BehaviourPool.Instantiate either reuses a queued inactive
 * instance or clones the prefab and links the clone to the pool. Dispose on an instance
 * deactivates it and queues it back into that pool's queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class PoolingBehaviour : MonoBehaviour, IDisposable
{
    internal _BehaviourPool mBehaviourPool;

    public void Dispose()
    {
        // Deactivates before the subclass hook runs; the pool link set by
        // BehaviourPool.Instantiate when it creates a clone is what lets Dispose requeue.
        this.gameObject.SetActive(false);
        this.OnPoolingDispose();
        mBehaviourPool.mBehaviourPoolingQueue.Enqueue(this);
    }

    protected abstract void OnPoolingDispose();

}

public class _BehaviourPool
{
    internal Queue<PoolingBehaviour> mBehaviourPoolingQueue;

    internal _BehaviourPool()
    {
        this.mBehaviourPoolingQueue = new Queue<PoolingBehaviour>();
    }

}

public class BehaviourPool<T_PoolingBehaviour> : _BehaviourPool where T_PoolingBehaviour : PoolingBehaviour, new()
{
    private T_PoolingBehaviour mBehaviourPrefab;

    public BehaviourPool(T_PoolingBehaviour pBehaviourPrefab)
    {
        this.mBehaviourPrefab = pBehaviourPrefab;
    }

    public T_PoolingBehaviour Instantiate()
    {
        if (this.mBehaviourPoolingQueue.Count <= 0)
        {
            GameObject lInstance = GameObject.Instantiate(this.mBehaviourPrefab.gameObject);
            T_PoolingBehaviour ret = lInstance.GetComponent<T_PoolingBehaviour>();
            ret.mBehaviourPool = this;
            return ret;
        }
        else
        {
            // Dequeued instances keep their pool link from creation and are reactivated here,
            // since Dispose deactivated them.
            T_PoolingBehaviour ret = (T_PoolingBehaviour) this.mBehaviourPoolingQueue.Dequeue();
            ret.gameObject.SetActive(true);
            return ret;
        }
    }
}
