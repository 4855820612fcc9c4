/*
 * Keeps an ordered list of DataDB entries, appended in order and then read or updated by list
 * position.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserCapabs {
	public List<DataDB> data = new List<DataDB>();
	public UserCapabs() {}
	public void Add(DataDB ddb) { data.Add(ddb); }
	public void Add(string sText, string lText, string desc) {
		DataDB entry = new DataDB(sText, lText, desc);
		data.Add(entry);
	}
	/// <summary>
	/// The id is the list index, so an out-of-range id throws ArgumentOutOfRangeException.
	/// </summary>
	public void Set(int id, int val) { data[id].value = val; }
	public DataDB Get(int id) { return data[id]; }
}
