// 该文件是由XML生成工具自动生成的，禁止修改！
using System;
using System.Xml;
using XMLConfigEditor;
using LanraRel;

namespace UNetPkg
{
	// id，int，编号，是，	name，String，名字，是，	des，String，描述，是，	icon，String，icon，是，	unlock_type，int，解锁方式，是，1-购买	unlock_val，int，解锁数额，是，	skill_id，String，技能特效id，是，	price，int，价格，是，	free_use，int，每天免费使用次数，是，	skill_round，int，生效回合数，是，	skill_name，String，技能描述，是，	skill_value，int，技能效果，是，
	public class PetTemplate
	{
		/// <summary>
		/// Twelve backing fields; the properties below only get and set them.
		/// </summary>
		private int _id;
		private String _name;
		private String _des;
		private String _icon;
		private int _unlock_type;
		private int _unlock_val;
		private String _skill_id;
		private int _price;
		private int _free_use;
		private int _skill_round;
		private String _skill_name;
		private int _skill_value;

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

		public String name
		{
			get
			{
				return _name;
			}
			set
			{
				this._name = value;
			}
		}

		public String des
		{
			get
			{
				return _des;
			}
			set
			{
				this._des = value;
			}
		}

		public String icon
		{
			get
			{
				return _icon;
			}
			set
			{
				this._icon = value;
			}
		}

		public int unlock_type
		{
			get
			{
				return _unlock_type;
			}
			set
			{
				this._unlock_type = value;
			}
		}

		public int unlock_val
		{
			get
			{
				return _unlock_val;
			}
			set
			{
				this._unlock_val = value;
			}
		}

		public String skill_id
		{
			get
			{
				return _skill_id;
			}
			set
			{
				this._skill_id = value;
			}
		}

		public int price
		{
			get
			{
				return _price;
			}
			set
			{
				this._price = value;
			}
		}

		public int free_use
		{
			get
			{
				return _free_use;
			}
			set
			{
				this._free_use = value;
			}
		}

		public int skill_round
		{
			get
			{
				return _skill_round;
			}
			set
			{
				this._skill_round = value;
			}
		}

		public String skill_name
		{
			get
			{
				return _skill_name;
			}
			set
			{
				this._skill_name = value;
			}
		}

		public int skill_value
		{
			get
			{
				return _skill_value;
			}
			set
			{
				this._skill_value = value;
			}
		}

		/// <summary>
		/// Wraps ToDataSteamWriter: it writes into a new ByteStreamWriter, keeps its buffer,
		/// disposes the writer and returns the buffer length.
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
		/// Overwrites every property of this instance from bytes laid out by ToDataSteamWriter.
		/// </summary>
		public void ToStruct(byte[] data)
		{
            ByteStreamReader bsr = new ByteStreamReader(data);
			ToStructReader(ref bsr);
			bsr.Dispose();
		}

		public void ToDataSteamWriter(ref ByteStreamWriter bsw)
		{

			// The write order is the layout: id, name, des, icon, unlock_type, unlock_val,
			// skill_id, price, free_use, skill_round, skill_name, skill_value. Int and string
			// fields interleave, so changing one field's type must be done both here and in
			// ToStructReader.
			bsw.WriteInt(id);
			bsw.WriteUTF8WithLength(name);
			bsw.WriteUTF8WithLength(des);
			bsw.WriteUTF8WithLength(icon);
			bsw.WriteInt(unlock_type);
			bsw.WriteInt(unlock_val);
			bsw.WriteUTF8WithLength(skill_id);
			bsw.WriteInt(price);
			bsw.WriteInt(free_use);
			bsw.WriteInt(skill_round);
			bsw.WriteUTF8WithLength(skill_name);
			bsw.WriteInt(skill_value);
		}

		public void ToStructReader(ref ByteStreamReader bsr)
		{
			// Must read in exactly the order written above.
			id = bsr.ReadInt();
			name = bsr.ReadUTF8WithLength();
			des = bsr.ReadUTF8WithLength();
			icon = bsr.ReadUTF8WithLength();
			unlock_type = bsr.ReadInt();
			unlock_val = bsr.ReadInt();
			skill_id = bsr.ReadUTF8WithLength();
			price = bsr.ReadInt();
			free_use = bsr.ReadInt();
			skill_round = bsr.ReadInt();
			skill_name = bsr.ReadUTF8WithLength();
			skill_value = bsr.ReadInt();
		}

		public void InitAttributes(XmlNodeList nodeList)
		{
			// Every child node is tested against all twelve names, which are case-sensitive.
			// Unknown nodes are skipped, and a field with no node keeps its current value, which
			// is zero or null on a new instance.
			for (int i = 0; i < nodeList.Count; i++)
			{
				if (nodeList[i].Name == "id")
				{
					id = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "name")
				{
					// String fields take InnerXml, so escaped characters such as "&lt;" stay
					// escaped in the stored text.
					name = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "des")
				{
					des = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "icon")
				{
					icon = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "unlock_type")
				{
					unlock_type = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "unlock_val")
				{
					unlock_val = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "skill_id")
				{
					// skill_id is stored as text, not parsed as a number.
					skill_id = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "price")
				{
					// int.Parse accepts surrounding whitespace, so "<price> 30 </price>" gives 30,
					// but empty text throws FormatException.
					price = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "free_use")
				{
					free_use = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "skill_round")
				{
					// A parse failure throws out of InitAttributes and leaves the fields already
					// set in place.
					skill_round = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "skill_name")
				{
					skill_name = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "skill_value")
				{
					// A repeated skill_value node overwrites the earlier one, because the loop
					// keeps assigning.
					skill_value = int.Parse(nodeList[i].InnerXml);
				}
			}
		}
	}
}
