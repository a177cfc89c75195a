using System;

/// <summary>
/// A ring of at most capacity items. Push adds the newest and drops the oldest once full;
/// Get(0) is the newest and Get(Length - 1) the oldest.
/// </summary>
public class FixedCircularBuffer<T>
{
	T[] items;
	int newest = -1; // index of the newest item in items
	int count = 0;
	
	public FixedCircularBuffer(int capacity)
	{
		if (capacity <= 0)
		{
			throw new ArgumentOutOfRangeException("capacity");
		}
		
		items = new T[capacity];
	}
	
	public int Length
	{
		get
		{
			return count;
		}
	}
	
	public void Push(T item)
	{
		newest = (newest + 1) % items.Length;
		items[newest] = item;
		
		if (count < items.Length)
		{
			count++;
		}
	}
	
	public T Get(int index)
	{
		if (index < 0 || index >= count)
		{
			throw new ArgumentOutOfRangeException("index");
		}
		
		return items[(newest - index + items.Length) % items.Length];
	}
}
