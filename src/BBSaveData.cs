/*
 * Keeps settings and progress in one BBSaveParam, writes it as UTF-8 JSON through FsSaveData and
 * reads it back the same way. The constructor applies defaults, so param is usable before any
 * load.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

namespace LORNEREX
{
	[Serializable]
	public class BBSaveData
	{
		public BBSaveData()
		{
			this.param.Init();
		}

		public void InitData()
		{
			this.fsSavedata.Init();
			this.param.Init();
		}

		public void Terminate()
		{
			this.fsSavedata.Terminate();
		}

		public void Delete()
		{
			this.fsSavedata.Delete();
		}

		public void Save()
		{
			string s = JsonUtility.ToJson(this.param);
			byte[] bytes = Encoding.UTF8.GetBytes(s);
			this.fsSavedata.Save(bytes);
		}

		public IEnumerator CO_Save()
		{
			this._load_error = false;
			this.Save();
			yield break;
		}

		public IEnumerator CO_Load()
		{
			this._load_error = false;
			this.Load();
			yield break;
		}

		public void Load()
		{
			byte[] array = new byte[16384];
			// A failed read deletes the stored save.
			if (!this.fsSavedata.Load(ref array))
			{
				this.Delete();
			}
			if (array == null)
			{
				return;
			}
			string text = Encoding.UTF8.GetString(array);
			if (text == null || text == string.Empty || text == "")
			{
				return;
			}
			// A parse error is swallowed and param keeps its earlier values.
			try
			{
				this.param = JsonUtility.FromJson<BBSaveParam>(text);
				this.param.ResizeArray();
			}
			catch (Exception)
			{
			}
		}

		public const int saveDataVersion = 8;

		public const int saveDataSize = 16384;

		private FsSaveData fsSavedata = new FsSaveData();

		public BBSaveParam param = new BBSaveParam();

		private bool _load_error;
	}
}
