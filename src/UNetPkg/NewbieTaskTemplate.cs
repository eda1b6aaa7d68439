// 该文件是由XML生成工具自动生成的，禁止修改！
using System;
using System.Xml;
using XMLConfigEditor;
using LanraRel;

namespace UNetPkg
{
	// id，int，编号，是，	reward，String，奖励，是，	type，int，类型，是，1-toggle	icon，String，图标，是，	desc，String，描述，是，	target，String，目标，是，
	public class NewbieTaskTemplate
	{
		/// <summary>
		/// The properties below store and return these fields unchanged.
		/// </summary>
		private int _id;
		private String _reward;
		private int _type;
		private String _icon;
		private String _desc;
		private String _target;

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

		public String reward
		{
			get
			{
				return _reward;
			}
			set
			{
				this._reward = value;
			}
		}

		public int type
		{
			get
			{
				return _type;
			}
			set
			{
				this._type = value;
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

		public String desc
		{
			get
			{
				return _desc;
			}
			set
			{
				this._desc = value;
			}
		}

		public String target
		{
			get
			{
				return _target;
			}
			set
			{
				this._target = value;
			}
		}

		/// <summary>
		/// Returns the length of the buffer, which is taken from the writer before the writer is
		/// disposed.
		/// </summary>
		public int ToDataSteam(out byte[] result)
		{
            ByteStreamWriter bsw = new ByteStreamWriter();
			ToDataSteamWriter(ref bsw);
			result = bsw.GetBuffer();
			bsw.Dispose();
			return result.Length;
		}

		public void ToStruct(byte[] data)
		{
            // Expects bytes in the layout that ToDataSteamWriter produces.
            ByteStreamReader bsr = new ByteStreamReader(data);
			ToStructReader(ref bsr);
			bsr.Dispose();
		}

		public void ToDataSteamWriter(ref ByteStreamWriter bsw)
		{

			// Ints and WriteUTF8WithLength strings alternate here: id, reward, type, icon, desc,
			// target. ToStructReader must mirror this order exactly.
			bsw.WriteInt(id);
			bsw.WriteUTF8WithLength(reward);
			bsw.WriteInt(type);
			bsw.WriteUTF8WithLength(icon);
			bsw.WriteUTF8WithLength(desc);
			bsw.WriteUTF8WithLength(target);

		}

		public void ToStructReader(ref ByteStreamReader bsr)
		{
			// Reads the fields back in the writer's sequence.
			id = bsr.ReadInt();
			reward = bsr.ReadUTF8WithLength();
			type = bsr.ReadInt();
			icon = bsr.ReadUTF8WithLength();
			desc = bsr.ReadUTF8WithLength();
			target = bsr.ReadUTF8WithLength();
		}

		public void InitAttributes(XmlNodeList nodeList)
		{
			// Each child is compared against every field name with separate ifs. The last node
			// with a given name wins, and unmatched nodes are ignored.
			for (int i = 0; i < nodeList.Count; i++)
			{
				if (nodeList[i].Name == "id")
				{
					id = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "reward")
				{
					// reward, icon, desc and target keep the raw InnerXml, including any escaped
					// markup.
					reward = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "type")
				{
					// type is the only parsed number besides id; bad text throws FormatException.
					type = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "icon")
				{
					icon = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "desc")
				{
					desc = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "target")
				{
					target = nodeList[i].InnerXml;
				}
			}
		}
	}
}
