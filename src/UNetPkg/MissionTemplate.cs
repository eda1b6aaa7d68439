// 该文件是由XML生成工具自动生成的，禁止修改！
using System;
using System.Xml;
using XMLConfigEditor;
using LanraRel;

namespace UNetPkg
{
	// id，int，编号，是，MissionId	mission_type，int，任务类型，是，1-主线，2-成就，3-日常，4-周常	request，int，请求完成的任务数量，是，	idc，String，任务描述，是，	refresh_price，int，刷新价格，是，	icon，String，icon，是，
	public class MissionTemplate
	{
		/// <summary>
		/// Each property below only reads or writes its backing field, with no checks.
		/// </summary>
		private int _id;
		private int _mission_type;
		private int _request;
		private String _idc;
		private int _refresh_price;
		private String _icon;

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

		public int mission_type
		{
			get
			{
				return _mission_type;
			}
			set
			{
				this._mission_type = value;
			}
		}

		public int request
		{
			get
			{
				return _request;
			}
			set
			{
				this._request = value;
			}
		}

		public String idc
		{
			get
			{
				return _idc;
			}
			set
			{
				this._idc = value;
			}
		}

		public int refresh_price
		{
			get
			{
				return _refresh_price;
			}
			set
			{
				this._refresh_price = value;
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

		/// <summary>
		/// Runs ToDataSteamWriter on a new writer, takes the buffer before disposing the writer,
		/// and returns that array's length.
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
		/// The bytes must follow ToDataSteamWriter's order, because the reader takes fields in
		/// sequence and has no names to match.
		/// </summary>
		public void ToStruct(byte[] data)
		{
            ByteStreamReader bsr = new ByteStreamReader(data);
			ToStructReader(ref bsr);
			bsr.Dispose();
		}

		public void ToDataSteamWriter(ref ByteStreamWriter bsw)
		{

			// Field order is the byte layout: id, mission_type, request, idc, refresh_price, icon.
			// ToStructReader reads the same order, so adding or moving a field means changing both
			// methods.
			bsw.WriteInt(id);
			bsw.WriteInt(mission_type);
			bsw.WriteInt(request);
			bsw.WriteUTF8WithLength(idc);
			bsw.WriteInt(refresh_price);
			bsw.WriteUTF8WithLength(icon);

		}

		public void ToStructReader(ref ByteStreamReader bsr)
		{
			id = bsr.ReadInt();
			mission_type = bsr.ReadInt();
			request = bsr.ReadInt();
			idc = bsr.ReadUTF8WithLength();
			refresh_price = bsr.ReadInt();
			icon = bsr.ReadUTF8WithLength();
		}

		public void InitAttributes(XmlNodeList nodeList)
		{
			// Nodes are matched by exact, case-sensitive name. Unknown names are skipped, absent
			// ones leave the value unchanged, and a repeated node overwrites the earlier value.
			for (int i = 0; i < nodeList.Count; i++)
			{
				if (nodeList[i].Name == "id")
				{
					// int.Parse throws on empty or non-numeric text, which stops the loop.
					id = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "mission_type")
				{
					mission_type = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "request")
				{
					request = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "idc")
				{
					// InnerXml keeps escaped entities, so "&amp;" stays as written.
					idc = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "refresh_price")
				{
					refresh_price = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "icon")
				{
					icon = nodeList[i].InnerXml;
				}
			}
		}
	}
}
