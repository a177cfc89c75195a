using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A table of controllers, most kills first. Setting dirty re-sorts it on the next read, also
/// through a Controllers reference taken earlier: Controllers is always the same list object.
/// </summary>
public class ControllersSortedByKills
{
	public string name;
	public bool dirty;

	List<MarineController> controllers = new List<MarineController>();
	IList<MarineController> view;

	public ControllersSortedByKills()
	{
		view = new SortedView(this);
	}

	/// <summary>
	/// Read-only, most kills first.
	/// </summary>
	public IList<MarineController> Controllers
	{
		get { return view; }
	}

	public int TotalKills
	{
		get {
			int total = 0;
			foreach (MarineController controller in controllers) {
				if (controller) {
					total += controller.Kills;
				}
			}
			return total;
		}
	}

	public void Add(MarineController controller)
	{
		if (controller != null && !controllers.Contains(controller)) {
			controllers.Add(controller);
			dirty = true;
		}
	}

	public void Remove(MarineController controller)
	{
		controllers.Remove(controller);
	}

	public void Clear()
	{
		controllers.Clear();
	}

	/// <summary>
	/// Back to a fresh, empty table.
	/// </summary>
	public void Reset()
	{
		controllers.Clear();
		dirty = false;
	}

	void SortIfDirty()
	{
		if (dirty) {
			dirty = false;
			// Stable: equal kills keep their joining order. Destroyed controllers go last.
			List<MarineController> sorted = controllers.OrderByDescending(c => c ? c.Kills : -1).ToList();
			controllers.Clear();
			controllers.AddRange(sorted);
		}
	}

	// The list handed out: every read sorts first when needed.
	class SortedView : IList<MarineController>
	{
		readonly ControllersSortedByKills owner;

		public SortedView(ControllersSortedByKills owner)
		{
			this.owner = owner;
		}

		List<MarineController> List
		{
			get {
				owner.SortIfDirty();
				return owner.controllers;
			}
		}

		public MarineController this[int index]
		{
			get { return List[index]; }
			set { throw new NotSupportedException(); }
		}

		public int Count
		{
			get { return List.Count; }
		}

		public bool IsReadOnly
		{
			get { return true; }
		}

		public int IndexOf(MarineController item)
		{
			return List.IndexOf(item);
		}

		public bool Contains(MarineController item)
		{
			return List.Contains(item);
		}

		public void CopyTo(MarineController[] array, int arrayIndex)
		{
			List.CopyTo(array, arrayIndex);
		}

		public IEnumerator<MarineController> GetEnumerator()
		{
			return List.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Add(MarineController item)
		{
			throw new NotSupportedException();
		}

		public void Insert(int index, MarineController item)
		{
			throw new NotSupportedException();
		}

		public bool Remove(MarineController item)
		{
			throw new NotSupportedException();
		}

		public void RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		public void Clear()
		{
			throw new NotSupportedException();
		}
	}
}
