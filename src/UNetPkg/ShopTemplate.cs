// 该文件是由XML生成工具自动生成的，禁止修改！
using System;
using System.Xml;
using XMLConfigEditor;
using LanraRel;

namespace UNetPkg
{
	// id，int，id，是，	SKU，String，SKU，是，	price，int，价格，是，	coin，int，获得金币数,是，	icon，String，icon，是，	pack，String，礼包内容，是，	bonus，int，Bonus，是，	level，String，出现等级，是，	
	public class ShopTemplate
	{
		/// <summary>
		/// Backing fields: sku, icon, pack and level are strings; id, price, coin and bonus are
		/// ints.
		/// </summary>
		private int _id;
		private String _sku;
		private int _price;
		private int _coin;
		private String _icon;
		private String _pack;
		private int _bonus;
		private String _level;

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

		public String sku
		{
			get
			{
				return _sku;
			}
			set
			{
				this._sku = value;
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

		public int coin
		{
			get
			{
				return _coin;
			}
			set
			{
				this._coin = value;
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

		public String pack
		{
			get
			{
				return _pack;
			}
			set
			{
				this._pack = value;
			}
		}

		public int bonus
		{
			get
			{
				return _bonus;
			}
			set
			{
				this._bonus = value;
			}
		}

		public String level
		{
			get
			{
				return _level;
			}
			set
			{
				this._level = value;
			}
		}
		/// <summary>
		/// Returns the length of the buffer produced by ToDataSteamWriter, taken before the writer
		/// is disposed.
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
		/// Reads the bytes back using ToStructReader's fixed order.
		/// </summary>
		public void ToStruct(byte[] data)
		{
            ByteStreamReader bsr = new ByteStreamReader(data);
			ToStructReader(ref bsr);
			bsr.Dispose();
		}

		public void ToDataSteamWriter(ref ByteStreamWriter bsw)
		{

			// Layout: id, sku, price, coin, icon, pack, bonus, level. ToStructReader must keep
			// this exact sequence.
			bsw.WriteInt(id);
			bsw.WriteUTF8WithLength(sku);
			bsw.WriteInt(price);
			bsw.WriteInt(coin);
			bsw.WriteUTF8WithLength(icon);
			bsw.WriteUTF8WithLength(pack);
			bsw.WriteInt(bonus);
			bsw.WriteUTF8WithLength(level);
		}

		public void ToStructReader(ref ByteStreamReader bsr)
		{
			id = bsr.ReadInt();
			sku = bsr.ReadUTF8WithLength();
			price = bsr.ReadInt();
			coin = bsr.ReadInt();
			icon = bsr.ReadUTF8WithLength();
			pack = bsr.ReadUTF8WithLength();
			bonus = bsr.ReadInt();
			level = bsr.ReadUTF8WithLength();
		}

		public void InitAttributes(XmlNodeList nodeList)
		{
			// Children are matched by case-sensitive name with separate ifs. Unknown nodes are
			// skipped, missing ones keep the old value, and the last duplicate wins.
			for (int i = 0; i < nodeList.Count; i++)
			{
				if (nodeList[i].Name == "id")
				{
					id = int.Parse(nodeList[i].InnerXml);
				}
				// The node must be named "sku" in lowercase; a node named "SKU" would not match
				// and would leave sku unset.
				if (nodeList[i].Name == "sku")
				{
					sku = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "price")
				{
					// price, coin and bonus go through int.Parse, which throws on empty or decimal
					// text such as "0.99".
					price = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "coin")
				{
					coin = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "icon")
				{
					icon = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "pack")
				{
					// pack keeps InnerXml, so escaped entities stay escaped.
					pack = nodeList[i].InnerXml;
				}
				if (nodeList[i].Name == "bonus")
				{
					bonus = int.Parse(nodeList[i].InnerXml);
				}
				if (nodeList[i].Name == "level")
				{
					// level is kept as raw text, so a range or list inside it is not parsed here.
					level = nodeList[i].InnerXml;
				}
			}
		}
	}
}
