/*
 * A serialized list of EditSaveData slots indexed by slot id; GetData returns null for any id
 * outside the list, and GetDataList hands out the list itself, so changes to it change the table.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX
{
	// ScriptableObject as Table of EditSaveData
	[CreateAssetMenu(menuName = "ScriptableObject/EditSaveDataTbl"	, fileName = "EditSaveDataTbl" )]
	public class EditSaveDataTbl : ScriptableObject
	{
		[SerializeField] List<EditSaveData> list = new List<EditSaveData>();
	
		public int GetDataNum()
		{
			return list.Count;
		}
		public EditSaveData GetData(int id)
		{
			if(id < 0  || id >= list.Count )
			{
				return null;
			}
			return list[id];
		}

		public List<EditSaveData> GetDataList()
		{
			return list;
		}
	}
}
