// 该文件是由XML生成工具自动生成的，禁止修改！
using System;
using System.Xml;
using XMLConfigEditor;
using LanraRel;

namespace UNetPkg
{
	// id，int，id，是，	scene_name，String，场景名称，是，	scene_icon，String，场景图标，是，	unlock_level，int，解锁等级，是，	upgrade_2，String，进度变化2，是，	upgrade_3，String，进度变化3，是，	upgrade1_model，String，升级模型1，是，	upgrade2_model，String，升级模型2，是，	upgrade3_model，String，升级模型3，是，	unlock_reward，String，解锁奖励，是，	unlock_pet，int，解锁宠物，是，	gold_capacity，String，金币容量，是，	gold_collect_speed，String，产出速度，是，	decoration_unlock，int，装饰解锁等级，是，
	public class ScenesTemplate
	{
		/// <summary>
		/// Fourteen backing fields that mix ints and strings; the properties below pass them
		/// through unchanged.
		/// </summary>
		private int _id;
		private String _scene_name;
		private String _scene_icon;
		private int _unlock_level;
		private String _upgrade_2;
		private String _upgrade_3;
		private String _upgrade1_model;
		private String _upgrade2_model;
		private String _upgrade3_model;
		private String _unlock_reward;
		private int _unlock_pet;
		private String _gold_capacity;
		private String _gold_collect_speed;
		private int _decoration_unlock;

		public int id
		{
			get
			{
				return _id;
			}
			set
			{
				this._id = value;
			}
		}

		public String scene_name
		{
			get
			{
				return _scene_name;
			}
			set
			{
				this._scene_name = value;
			}
		}

		public String scene_icon
		{
			get
			{
				return _scene_icon;
			}
			set
			{
				this._scene_icon = value;
			}
		}

		public int unlock_level
		{
			get
			{
				return _unlock_level;
			}
			set
			{
				this._unlock_level = value;
			}
		}

		public String upgrade_2
		{
			get
			{
				return _upgrade_2;
			}
			set
			{
				this._upgrade_2 = value;
			}
		}

		public String upgrade_3
		{
			get
			{
				return _upgrade_3;
			}
			set
			{
				this._upgrade_3 = value;
			}
		}

		public String upgrade1_model
		{
			get
			{
				return _upgrade1_model;
			}
			set
			{
				this._upgrade1_model = value;
			}
		}

		public String upgrade2_model
		{
			get
			{
				return _upgrade2_model;
			}
			set
			{
				this._upgrade2_model = value;
			}
		}

		public String upgrade3_model
		{
			get
			{
				return _upgrade3_model;
			}
			set
			{
				this._upgrade3_model = value;
			}
		}

		public String unlock_reward
		{
			get
			{
				return _unlock_reward;
			}
			set
			{
				this._unlock_reward = value;
			}
		}

		public int unlock_pet
		{
			get
			{
				return _unlock_pet;
			}
			set
			{
				this._unlock_pet = value;
			}
		}

		public String gold_capacity
		{
			get
			{
				return _gold_capacity;
			}
			set
			{
				this._gold_capacity = value;
			}
		}

		public String gold_collect_speed
		{
			get
			{
				return _gold_collect_speed;
			}
			set
			{
				this._gold_collect_speed = value;
			}
		}

		public int decoration_unlock
		{
			get
			{
				return _decoration_unlock;
			}
			set
			{
				this._decoration_unlock = value;
			}
		}

		/// <summary>
		/// Serializes through ToDataSteamWriter into a new writer. It returns the length of the
		/// buffer, taken before the writer is disposed.
		/// </summary>
		public int ToDataSteam(out byte[] result)
		{
            ByteStreamWriter bsw = new ByteStreamWriter();
			ToDataSteamWriter(ref bsw);
			result = bsw.GetBuffer();
			bsw.Dispose();
			return result.Length;
		}

		/// <summary>
		/// Overwrites all fourteen properties from bytes that must use ToDataSteamWriter's order.
		/// </summary>
		public void ToStruct(byte[] data)
		{
            ByteStreamReader bsr = new ByteStreamReader(data);
			ToStructReader(ref bsr);
			bsr.Dispose();
		}

		public void ToDataSteamWriter(ref ByteStreamWriter bsw)
		{

			// The byte layout in order is: id, scene_name, scene_icon, unlock_level, upgrade_2,
			// upgrade_3, the three upgrade models, unlock_reward, unlock_pet, gold_capacity,
			// gold_collect_speed, decoration_unlock. There are no field tags, so any insertion or
			// reorder must be repeated in ToStructReader, or data written in the old order no
			// longer lines up.
			bsw.WriteInt(id);
			bsw.WriteUTF8WithLength(scene_name);
			bsw.WriteUTF8WithLength(scene_icon);
			bsw.WriteInt(unlock_level);
			bsw.WriteUTF8WithLength(upgrade_2);
			bsw.WriteUTF8WithLength(upgrade_3);
			bsw.WriteUTF8WithLength(upgrade1_model);
			bsw.WriteUTF8WithLength(upgrade2_model);
			bsw.WriteUTF8WithLength(upgrade3_model);
			bsw.WriteUTF8WithLength(unlock_reward);
			bsw.WriteInt(unlock_pet);
			bsw.WriteUTF8WithLength(gold_capacity);
			bsw.WriteUTF8WithLength(gold_collect_speed);
			bsw.WriteInt(decoration_unlock);
		}

		public void ToStructReader(ref ByteStreamReader bsr)
		{
			// Mirrors the writer with one call per field, so the ReadInt and ReadUTF8WithLength
			// calls must match the writer's calls in count and order.
			id = bsr.ReadInt();
			scene_name = bsr.ReadUTF8WithLength();
			scene_icon = bsr.ReadUTF8WithLength();
			unlock_level = bsr.ReadInt();
			upgrade_2 = bsr.ReadUTF8WithLength();
			upgrade_3 = bsr.ReadUTF8WithLength();
			upgrade1_model = bsr.ReadUTF8WithLength();
			upgrade2_model = bsr.ReadUTF8WithLength();
			upgrade3_model = bsr.ReadUTF8WithLength();
			unlock_reward = bsr.ReadUTF8WithLength();
			unlock_pet = bsr.ReadInt();
			gold_capacity = bsr.ReadUTF8WithLength();
			gold_collect_speed = bsr.ReadUTF8WithLength();
			decoration_unlock = bsr.ReadInt();
		}

		public void InitAttributes(XmlNodeList nodeList)
		{
			// A scene node's children are matched by exact name with independent ifs. Unknown
			// children are ignored, missing ones leave the property as it was, and a later
			// duplicate overrides an earlier one.
			for (int i = 0; i < nodeList.Count; i++)
			{
				if (nodeList[i].Name == "id")
				{
					// id and the other int fields use int.Parse, which allows surrounding
					// whitespace but throws on empty or non-numeric text. The fields read before
					// the failure stay set.
					id = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "scene_name")
				{
					scene_name = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "scene_icon")
				{
					scene_icon = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "unlock_level")
				{
					unlock_level = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "upgrade_2")
				{
					// upgrade_2 and upgrade_3 keep the node's raw InnerXml; any list or number
					// inside is not parsed here.
					upgrade_2 = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "upgrade_3")
				{
					upgrade_3 = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "upgrade1_model")
				{
					// Model names are stored as given, including escaped entities such as "&amp;".
					upgrade1_model = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "upgrade2_model")
				{
					upgrade2_model = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "upgrade3_model")
				{
					upgrade3_model = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "unlock_reward")
				{
					// unlock_reward is raw text as well; this class does not check its format.
					unlock_reward = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "unlock_pet")
				{
					unlock_pet = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "gold_capacity")
				{
					// gold_capacity and gold_collect_speed are stored as text, so "100" stays the
					// string "100" and no number check happens here.
					gold_capacity = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "gold_collect_speed")
				{
					gold_collect_speed = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "decoration_unlock")
				{
					// decoration_unlock is parsed as an int, the same way as unlock_level and
					// unlock_pet.
					decoration_unlock = int.Parse(nodeList[i].InnerXml);
				}
			}
		}
	}
}
