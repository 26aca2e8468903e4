/*
 * Holds the header of one numbered edit save slot (name, comment, empty flag, creation and update
 * times, icon). It writes the header as JSON under Application.persistentDataPath in a per-slot
 * folder and reads it back together with a screenshot image. Init loads the header and then the
 * screenshot, so a screenshot that is present replaces the sprite the header load may have set.
 */
using System;
using System.IO;
using UnityEngine;

namespace LORNEREX
{
	[CreateAssetMenu(menuName = "ScriptableObject/EditSaveData"	, fileName = "EditSaveData" )]
	public class EditSaveData : ScriptableObject
	{
		[SerializeField]Sprite noDataSprite;
		[SerializeField] public EditIconData	iconData;

		[SerializeField] public string name = "";
		[SerializeField] public string comment = "";

		[SerializeField] public bool	isEmpty		= true;
		[SerializeField] public SerializableDateTime	createTime	= default(DateTime);
		[SerializeField] public SerializableDateTime	updateTime	= default(DateTime);

		public const string dirName = "BB4F_EditData";
		public const string HeaderFileName = "bb4f_header.json";
		public const string ScreenshotFileName = "bb4f_screenshot.png";

		public static string GetBaseDirName(int id)
		{
			// The custom format copies the slash literally and pads the id to four digits, so id 7
			// gives BB4F_EditData/0007.
			return dirName + id.ToString("/0000");
		}
		public static string GetHeaderDirName(int id)
		{
			return dirName + id.ToString("/0000") + "/Header";
		}

		public static string GetScreenshotDirName(int id)
		{
			return dirName + id.ToString("/0000") + "/Screenshot";
		}

		public void Init(int id)
		{
			LoadHeader(id);
			LoadSprite(id);
		}
		//json形式の文字列を返す。ObjectDataの中身を表示する
		public override string ToString()
		{
			return JsonUtility.ToJson(this);
		}

		public void SaveHeader(int id)
		{
			if(id < 0)return;

			// The first save stamps both the creation and update times and marks the slot as used;
			// later saves move only the update time.
			if (!isEmpty)
			{
				updateTime = DateTime.Now;
			}
			else
			{
				createTime = updateTime = DateTime.Now;
				isEmpty = false;
			}
            // JsonUtility writes this object's serialized fields, which are the same fields
            // FromJsonOverwrite fills on load.
            string text = JsonUtility.ToJson (this);
            string path = string.Format ("{0}/{1}/{2}" , Application.persistentDataPath , GetHeaderDirName(id) , HeaderFileName);
            if(!Directory.Exists(Path.GetDirectoryName(path)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }
            File.WriteAllText (path , text , System.Text.Encoding.UTF8);
		}
		public void LoadHeader(int id)
		{
			if(id < 0)return;
            string path = string.Format ("{0}/{1}/{2}" , Application.persistentDataPath , GetHeaderDirName(id), HeaderFileName);
            if(File.Exists (path))
            {
                string text = File.ReadAllText (path);
                // An empty file leaves every field as it was; only a missing file resets the slot
                // to empty with the no-data sprite.
                if(text != "")
                {
                    JsonUtility.FromJsonOverwrite(text, this);
				}
			}
			else
			{
				name = "";
				comment = "";
				isEmpty = true;
				createTime = DateTime.MinValue;
				updateTime = DateTime.MinValue;
				iconData.sprite = noDataSprite;
			}
		}

		public void LoadSprite(int id)
		{
			if(id < 0)return;

			string path = string.Format ("{0}/{1}/{2}" , Application.persistentDataPath , GetScreenshotDirName(id), ScreenshotFileName);
			// When there is no screenshot file, the sprite is left unchanged.
			if(File.Exists (path))
			{
				byte[] readBinary = File.ReadAllBytes(path);
				if(readBinary != null && readBinary.Length > 0)
				{
					// 2×2 is only a starting size, because LoadImage resizes the texture to the
					// image; the sprite's pivot is its bottom-left corner.
					Texture2D texture2D = new Texture2D(2, 2);
					texture2D.LoadImage(readBinary);
					var rect = new Rect(0, 0, texture2D.width, texture2D.height);
					iconData.sprite = Sprite.Create(texture2D, rect, Vector2.zero);
				}
				else
				{
					iconData.sprite = noDataSprite;
				}
			}
		}
	}
}
