/*
 * Event template record with six fields that can be written to or read from a byte stream in a
 * fixed order, or filled from XML child nodes.
 */
using UnityEngine;
using System.Xml;
using LanraRel;

namespace UNetPkg
{
	public class ActivityTemplate
	{
		private  int _id;
		public  int id
		{
			get{ return _id;}
			set{ _id = value;}
		}

		private  int _lastTime;
		public  int lastTime
		{
			get{ return _lastTime;}
			set{ _lastTime = value;}
		}

		private  string _reward;
		public  string reward
		{
			get{ return _reward;}
			set{ _reward = value;}
		}

		private  int _type;
		public  int type
		{
			get{ return _type;}
			set{ _type = value;}
		}

		private  string _content;
		public  string content
		{
			get{ return _content;}
			set{ _content = value;}
		}

		private  int _condition;
		public  int condition
		{
			get{ return _condition;}
			set{ _condition = value;}
		}
		/// <summary>
		/// Returns the length of the writer's buffer, which is also handed back through result.
		/// </summary>
		public  int ToDataSteam(out byte[] result)
		{
			ByteStreamWriter stream = new ByteStreamWriter();
			ToDataSteamWriter(ref stream);
			result = stream.GetBuffer();
			stream.Dispose();
			return result.Length;
		}
		public void ToStruct(byte[] data)
		{
			ByteStreamReader stream = new ByteStreamReader(data);
			ToStructReader(ref stream);
			stream.Dispose();
		}
		/// <summary>
		/// The order here must match ToStructReader exactly (id, lastTime, reward, type, content,
		/// condition); changing one side alone misreads every later field.
		/// </summary>
		public void ToDataSteamWriter(ref ByteStreamWriter bsw)
		{
			bsw.WriteInt(id);
			bsw.WriteInt(lastTime);
			bsw.WriteUTF8WithLength(reward);
			bsw.WriteInt(type);
			bsw.WriteUTF8WithLength(content);
			bsw.WriteInt(condition);
		}
		public void ToStructReader(ref ByteStreamReader bsr)
		{
			id = bsr.ReadInt();
			lastTime = bsr.ReadInt();
			reward = bsr.ReadUTF8WithLength();
			type = bsr.ReadInt();
			content = bsr.ReadUTF8WithLength();
			condition = bsr.ReadInt();
		}

		/// <summary>
		/// Matches child nodes by name: unknown names are ignored, missing ones leave the field
		/// unchanged, and a repeated name keeps the last value.
		/// </summary>
		public void InitAttributes(XmlNodeList nodeList)
		{
			for (int i = 0; i < nodeList.Count; i++)
			{
				if (nodeList[i].Name == "id")
				{
					// int.Parse throws FormatException on non-numeric text, ending the loop with
					// earlier fields already set.
					id = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "lastTime")
				{
					lastTime = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "reward")
				{
					// InnerXml keeps markup, so escaped characters such as &amp; stay escaped in
					// the string.
					reward = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "type")
				{
					type = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "content")
				{
					content = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "condition")
				{
					condition = int.Parse(nodeList[i].InnerXml);
				}
			}
		}
	}
}
