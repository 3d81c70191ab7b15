/*
 * Keeps a fixed-size history of ints with the newest value in the last slot and -1 in empty slots;
 * each push shifts values toward index 0 and drops the one there, and a value already held moves
 * to the end instead of being duplicated.
 */
using UnityEngine;

public class DealerStack
{
	private readonly int m_size;
	
	private int[] m_items;

	public DealerStack() : this(100) {}
	
	public DealerStack(int _size) 
	{
		m_size = _size;
		m_items = new int[m_size];
		
		for (int i = 0; i < m_size; i++) 
			m_items[i] = -1;
	}

	public void Push(int _item)
	{
		int tmpId;
		bool alreadyExists = Contains(_item, out tmpId);
	
		// With size 3 holding [-1,5,7], Push(5) finds 5 at index 1 and shifts from there, giving
		// [-1,7,5].
		AdvancedPush(_item, ((alreadyExists && tmpId != 0) ? tmpId : 0));
	}

	public void AdvancedPush(int _item, int _id)
	{
		for (int i = _id; i < m_size - 1; i++) 
		{
			m_items[i] = m_items[i+1];
		}
		
		m_items[m_size-1] = _item;
	}

	public void ClassicPush(int _item)
	{
		for (int i = 0; i < m_size - 1; i++) 
			m_items[i] = m_items[i+1];

		m_items[m_size-1] = _item;
	}
	
	public void Clear()
	{
		for (int i = 0; i < m_size; i++) 
			m_items[i] = -1;
	}
	
	public int At(int _id)
	{ 
		return m_items[_id];
	}
	
	public int Peek()
	{ 
		return m_items[m_size-1];
	}
	
	public bool Contains(int _value, out int _id)
	{
		for (int i = 0; i < m_size; i++)
			if (m_items[i] == _value)
			{
				_id = i;
				return true;
			}
		
		_id = -1;
		return false;
	}

}
