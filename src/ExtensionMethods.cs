using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using UnityEngine;

namespace LORNEREX
{
	/// <summary>
	/// Extension methods used across the game: searches and changes over a model's hierarchy, the
	/// Description text of the sound and kind enums, and list shuffling.
	/// </summary>
	public static class ExtensionMethods
	{
		/// <summary>
		/// The first descendant with that name, depth first, inactive ones included (parts switched
		/// off for a variant are still found); null when there is none. The object itself is not
		/// checked.
		/// </summary>
		public static GameObject FindRecursively(this GameObject self, string name)
		{
			Transform transform = self.transform;
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);
				if (child.name == name)
				{
					return child.gameObject;
				}
				GameObject found = child.gameObject.FindRecursively(name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Every material slot in the object and its descendants, inactive ones included, whose
		/// material name starts with namePrefix gets the given material. The shared materials are
		/// changed, so no copies are made; the replacements carry the same prefix ("__base_",
		/// "block_1__"), so a later call can swap them again.
		/// </summary>
		public static void ReplaceMaterials(this GameObject self, string namePrefix, Material material)
		{
			foreach (Renderer renderer in self.GetComponentsInChildren<Renderer>(true))
			{
				Material[] materials = renderer.sharedMaterials;
				bool replaced = false;
				for (int i = 0; i < materials.Length; i++)
				{
					if (materials[i] != null && materials[i].name.StartsWith(namePrefix, StringComparison.Ordinal))
					{
						materials[i] = material;
						replaced = true;
					}
				}
				if (replaced)
				{
					renderer.sharedMaterials = materials;
				}
			}
		}

		/// <summary>
		/// Sets the layer of the object and of all its descendants.
		/// </summary>
		public static void SetLayerRecursively(this GameObject self, int layer)
		{
			self.layer = layer;
			Transform transform = self.transform;
			for (int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.SetLayerRecursively(layer);
			}
		}

		/// <summary>
		/// The member's [Description] text (a cue or sound name for the sound enums); the member
		/// name when it has none, and the number for a value that is no member.
		/// </summary>
		public static string GetDescription(this Enum value)
		{
			string name = value.ToString();
			FieldInfo field = value.GetType().GetField(name, BindingFlags.Public | BindingFlags.Static);
			if (field == null)
			{
				return name;
			}
			DescriptionAttribute attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
			return (attribute != null) ? attribute.Description : name;
		}

		/// <summary>
		/// Shuffles the list in place (Fisher-Yates), every order equally likely.
		/// </summary>
		public static void Shuffle<T>(this List<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T tmp = list[i];
				list[i] = list[j];
				list[j] = tmp;
			}
		}
	}
}
