using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Get instances through ObjectPool&lt;T&gt;.Allocate, which sets mObjectPool. Dispose needs that
/// reference to hand the object back.
/// </summary>
public abstract class PoolingObject : IDisposable
{
	protected abstract void OnPoolingDispose();

	internal _ObjectPool mObjectPool;
	
	//-- constructor:
	protected PoolingObject()
	{ }

	/// Releases this poolable object back to pool.
	public void Dispose()
	{
		// State is reset before the object is queued, where another thread may take it.
		var pool = Interlocked.Exchange(ref mObjectPool, null);
		if (pool == null) return;
		OnPoolingDispose();
		pool.Deallocate(this);
	}
	
}

public class _ObjectPool
{
	internal Queue<PoolingObject> mObjectPoolingQueue;

	//-- locker
	private object mLock = new object();

	internal _ObjectPool()
	{
		mObjectPoolingQueue = new Queue<PoolingObject>();
	}

	/// <summary>
	/// Returns null when the pool is empty. Allocate then creates a new instance.
	/// </summary>
	public PoolingObject Dequeue()
	{
		PoolingObject result = null;
		lock (mLock)
		{
			if (mObjectPoolingQueue.Count > 0)
			{
				result = mObjectPoolingQueue.Dequeue();
			}
		}
		return result;
	}

	public void Deallocate(PoolingObject pObject)
	{
		lock (mLock)
		{
			mObjectPoolingQueue.Enqueue(pObject);
		}
	}

	/// clears pool.
	public void DestroyAll()
	{
		// Drops only queued objects. Objects still in use are queued again when they are disposed.
		lock (mLock)
		{
			mObjectPoolingQueue.Clear();
		}
	}
		
}

/// Object pool handling singleton.
/// 
/// demo:
/// // generation
/// var pooledObject = ObjectPool<PooledClass>.get.Allocate();
/// 
/// // use...
/// functionToUsePooledObject( pooledObject);
/// 
/// // generated instance should recycle.
/// pooledObject.Dispose();

public class ObjectPool<T_PoolingObject> : _ObjectPool where T_PoolingObject : PoolingObject, new()
{
	private static ObjectPool<T_PoolingObject> sInstance;

	public static ObjectPool<T_PoolingObject> @get
	{
		get
		{
			if (ObjectPool<T_PoolingObject>.sInstance == null)
			{
				ObjectPool<T_PoolingObject>.sInstance = new ObjectPool<T_PoolingObject>();
			}
			return ObjectPool<T_PoolingObject>.sInstance;
		}
	}

	/// gets new instance as much as you requires even pool has no particles.
	public T_PoolingObject Allocate()
	{
		// Every allocation sets the pool reference, which Dispose clears.
		var result = (T_PoolingObject)base.Dequeue();
		if ( result == null)
		{
			result = new T_PoolingObject();
		}
		result.mObjectPool = this;
		return result;
	}
}
