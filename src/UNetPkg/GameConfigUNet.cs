/*
 * Holds six kinds of configuration record, each a plain set of int and string properties that can
 * be filled in two ways: InitAttributes reads a list of XML nodes by element name, and ToStruct or
 * ToStructReader rebuild the record from bytes. ToDataSteam and ToDataSteamWriter go the other
 * way, writing every property in a fixed order through ByteStreamWriter: ints with WriteInt and
 * strings with WriteUTF8WithLength. The byte layout carries no field names or tags, so each
 * record's reader must consume fields in exactly the order its writer emitted them. The methods
 * that take a ref writer or reader let a caller pass one stream through many records, while
 * ToDataSteam and ToStruct wrap a single record in a stream of its own. Records share no state;
 * each instance owns only its backing fields.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using UnityEngine;
using LanraRel;

namespace UNetPkg
{
    /// <summary>
    /// A single record of 36 game-wide values, mixing ints and strings. It is loaded from the
    /// children of one XML element and written to and read from a byte stream in declaration order.
    /// </summary>
    public class BaseValue
    {
        /// <summary>
        /// Every backing field starts at 0 or null and keeps that value if no XML node and no
        /// stream read ever sets it.
        /// </summary>
        private int _default_coin;
        private int _life_limit;
        private int _life_time;
        private int _treasure_time;
        private int _treasure_price;
        /// <summary>
        /// String fields hold the element's InnerXml unchanged. Nothing in this class splits or
        /// parses them, so any inner format is handled by whatever code reads the property.
        /// </summary>
        private string _treasure_item;
        private int _mission_reward;
        private string _continue_cost;
        private string _continue_reward;
        private string _guide_reward;
        private string _bag_unlock;
        private int _power_reveal_cost;
        private int _max_level;
        private string _elimation_combo_pop;
        private string _dailymission_reward;
        private string _sign_reward;
        private string _guide_mission;
        private int _upgrade_hint_level;
        private string _levelclear_step;
        private int _bomb_coin1;
        private int _bomb_coin2;
        private int _bomb_coin3;
        private int _bomb_coin4;
        private string _daily_coin;
        private int _rainbow_coin;
        private string _quick_start_loot;
        private string _ad_reward;
        private string _newbie_task_reward;
        private string _version_update_reward;
        private string _ad_reward_poor;
        private string _cottage_difficult_down;
        private int _sevenDaySignUnlock;
        private int _DailyMissionUnlock;
        private int _NewbieTaskUnlock;
        private int _MagciUnlock;
        private string _share_reward;

	    /// <summary>
	    /// Properties are plain pass-through accessors with no checks. Any int, negative values
	    /// included, and any string, null included, is stored and later handed to the writer as
	    /// given.
	    /// </summary>
	    public int default_coin
	    {
            get { return _default_coin;}
            set { _default_coin = value;}
	    }
	    public int life_limit
	    {
            get { return _life_limit;}
            set { _life_limit = value;}
	    }
	    public int life_time
	    {
            get { return _life_time;}
            set { _life_time = value;}
	    }
	    public int treasure_time
	    {
            get { return _treasure_time;}
            set { _treasure_time = value;}
	    }
	    public int treasure_price
	    {
            get { return _treasure_price;}
            set { _treasure_price = value;}
	    }
	    public string treasure_item
	    {
            get { return _treasure_item;}
            set { _treasure_item = value;}
	    }
	    public int mission_reward
	    {
            get { return _mission_reward;}
            set { _mission_reward = value;}
	    }
	    public string continue_cost
	    {
            get { return _continue_cost;}
            set { _continue_cost = value;}
	    }
	    public string continue_reward
	    {
            get { return _continue_reward;}
            set { _continue_reward = value;}
	    }
	    public string guide_reward
	    {
            get { return _guide_reward;}
            set { _guide_reward = value;}
	    }
	    public string bag_unlock
	    {
            get { return _bag_unlock;}
            set { _bag_unlock = value;}
	    }
	    public int power_reveal_cost
	    {
            get { return _power_reveal_cost;}
            set { _power_reveal_cost = value;}
	    }
	    public int max_level
	    {
            get { return _max_level;}
            set { _max_level = value;}
	    }
	    public string elimation_combo_pop
	    {
            get { return _elimation_combo_pop;}
            set { _elimation_combo_pop = value;}
	    }
	    public string dailymission_reward
	    {
            get { return _dailymission_reward;}
            set { _dailymission_reward = value;}
	    }
	    public string sign_reward
	    {
            get { return _sign_reward;}
            set { _sign_reward = value;}
	    }
	    public string guide_mission
	    {
            get { return _guide_mission;}
            set { _guide_mission = value;}
	    }
	    public int upgrade_hint_level
	    {
            get { return _upgrade_hint_level;}
            set { _upgrade_hint_level = value;}
	    }
	    public string levelclear_step
	    {
            get { return _levelclear_step;}
            set { _levelclear_step = value;}
	    }
	    public int bomb_coin1
	    {
            get { return _bomb_coin1;}
            set { _bomb_coin1 = value;}
	    }
	    public int bomb_coin2
	    {
            get { return _bomb_coin2;}
            set { _bomb_coin2 = value;}
	    }
	    public int bomb_coin3
	    {
            get { return _bomb_coin3;}
            set { _bomb_coin3 = value;}
	    }
	    public int bomb_coin4
	    {
            get { return _bomb_coin4;}
            set { _bomb_coin4 = value;}
	    }
	    public string daily_coin
	    {
            get { return _daily_coin;}
            set { _daily_coin = value;}
	    }
	    public int rainbow_coin
	    {
            get { return _rainbow_coin;}
            set { _rainbow_coin = value;}
	    }
	    public string quick_start_loot
	    {
            get { return _quick_start_loot;}
            set { _quick_start_loot = value;}
	    }
	    public string ad_reward
	    {
            get { return _ad_reward;}
            set { _ad_reward = value;}
	    }
	    public string newbie_task_reward
	    {
            get { return _newbie_task_reward;}
            set { _newbie_task_reward = value;}
	    }
	    public string version_update_reward
	    {
            get { return _version_update_reward;}
            set { _version_update_reward = value;}
	    }
	    public string ad_reward_poor
	    {
            get { return _ad_reward_poor;}
            set { _ad_reward_poor = value;}
	    }
	    public string cottage_difficult_down
	    {
            get { return _cottage_difficult_down;}
            set { _cottage_difficult_down = value;}
	    }
	    public int sevenDaySignUnlock
	    {
            get { return _sevenDaySignUnlock;}
            set { _sevenDaySignUnlock = value;}
	    }
	    public int DailyMissionUnlock
	    {
            get { return _DailyMissionUnlock;}
            set { _DailyMissionUnlock = value;}
	    }
	    public int NewbieTaskUnlock
	    {
            get { return _NewbieTaskUnlock;}
            set { _NewbieTaskUnlock = value;}
	    }
	    public int MagciUnlock
	    {
            get { return _MagciUnlock;}
            set { _MagciUnlock = value;}
	    }
	    public string share_reward
	    {
            get { return _share_reward;}
            set { _share_reward = value;}
	    }

        /// <summary>
        /// Writes this record into a new ByteStreamWriter through ToDataSteamWriter, passes the
        /// writer's buffer out through result, disposes the writer and returns result.Length.
        /// </summary>
        public int ToDataSteam(out byte[] result)
        {
            ByteStreamWriter bsw = new ByteStreamWriter();
            ToDataSteamWriter(ref bsw);
            // The buffer is taken before Dispose, so the array is already held when the writer is
            // released.
            result = bsw.GetBuffer();
            bsw.Dispose();
            // The count returned is the length of the array that GetBuffer produced. Callers
            // should use this value rather than work out a size from the field list.
            return result.Length;
            
        }

        /// <summary>
        /// Reverses ToDataSteam: wraps data in a new ByteStreamReader, overwrites every property
        /// through ToStructReader, then disposes the reader. data must come from this same class's
        /// writer, because bytes from another record type would be read with the wrong field order.
        /// </summary>
        public void ToStruct(byte[] data)
        {
            ByteStreamReader bsr = new ByteStreamReader(data);
            ToStructReader(ref bsr);
            bsr.Dispose();
        }

        /// <summary>
        /// Writes all 36 properties to the caller's writer in declaration order. This order is the
        /// byte format. Adding, removing or moving a line here needs the same change at the same
        /// place in ToStructReader, or every later field is read from the wrong bytes.
        /// </summary>
        public void ToDataSteamWriter(ref ByteStreamWriter bsw)
        {
            bsw.WriteInt(this.default_coin);
            bsw.WriteInt(this.life_limit);
            bsw.WriteInt(this.life_time);
            bsw.WriteInt(this.treasure_time);
            bsw.WriteInt(this.treasure_price);
            // This is the first string in the layout. From here on the stream mixes ints and
            // strings, so if a reader uses ReadInt where the writer used WriteUTF8WithLength, or
            // the other way round, every field after that point is misaligned.
            bsw.WriteUTF8WithLength(this.treasure_item);
            bsw.WriteInt(this.mission_reward);
            bsw.WriteUTF8WithLength(this.continue_cost);
            bsw.WriteUTF8WithLength(this.continue_reward);
            bsw.WriteUTF8WithLength(this.guide_reward);
            bsw.WriteUTF8WithLength(this.bag_unlock);
            bsw.WriteInt(this.power_reveal_cost);
            bsw.WriteInt(this.max_level);
            bsw.WriteUTF8WithLength(this.elimation_combo_pop);
            bsw.WriteUTF8WithLength(this.dailymission_reward);
            bsw.WriteUTF8WithLength(this.sign_reward);
            bsw.WriteUTF8WithLength(this.guide_mission);
            bsw.WriteInt(this.upgrade_hint_level);
            bsw.WriteUTF8WithLength(this.levelclear_step);
            // The four bomb_coin ints are written one after another, and ToStructReader reads them
            // back in the same order, 1 to 4.
            bsw.WriteInt(this.bomb_coin1);
            bsw.WriteInt(this.bomb_coin2);
            bsw.WriteInt(this.bomb_coin3);
            bsw.WriteInt(this.bomb_coin4);
            bsw.WriteUTF8WithLength(this.daily_coin);
            bsw.WriteInt(this.rainbow_coin);
            bsw.WriteUTF8WithLength(this.quick_start_loot);
            bsw.WriteUTF8WithLength(this.ad_reward);
            bsw.WriteUTF8WithLength(this.newbie_task_reward);
            bsw.WriteUTF8WithLength(this.version_update_reward);
            bsw.WriteUTF8WithLength(this.ad_reward_poor);
            bsw.WriteUTF8WithLength(this.cottage_difficult_down);
            bsw.WriteInt(this.sevenDaySignUnlock);
            bsw.WriteInt(this.DailyMissionUnlock);
            bsw.WriteInt(this.NewbieTaskUnlock);
            bsw.WriteInt(this.MagciUnlock);
            // share_reward is the last field. A new field belongs after this line and after the
            // share_reward read in ToStructReader, so the two lists stay aligned.
            bsw.WriteUTF8WithLength(this.share_reward);
        }

        /// <summary>
        /// Reads the fields in the order ToDataSteamWriter wrote them and assigns them through the
        /// properties, so one call consumes one BaseValue's fields from bsr in sequence. Example:
        /// the first ReadInt fills default_coin, the fifth fills treasure_price, and the first
        /// ReadUTF8WithLength then fills treasure_item, matching the first six writes.
        /// </summary>
        public void ToStructReader(ref ByteStreamReader bsr)
        {
            default_coin=bsr.ReadInt();
            life_limit=bsr.ReadInt();
            life_time=bsr.ReadInt();
            treasure_time=bsr.ReadInt();
            treasure_price=bsr.ReadInt();
            treasure_item=bsr.ReadUTF8WithLength();
            mission_reward=bsr.ReadInt();
            continue_cost=bsr.ReadUTF8WithLength();
            continue_reward=bsr.ReadUTF8WithLength();
            guide_reward=bsr.ReadUTF8WithLength();
            bag_unlock=bsr.ReadUTF8WithLength();
            power_reveal_cost=bsr.ReadInt();
            max_level=bsr.ReadInt();
            elimation_combo_pop=bsr.ReadUTF8WithLength();
            dailymission_reward=bsr.ReadUTF8WithLength();
            sign_reward=bsr.ReadUTF8WithLength();
            guide_mission=bsr.ReadUTF8WithLength();
            upgrade_hint_level=bsr.ReadInt();
            levelclear_step=bsr.ReadUTF8WithLength();
            bomb_coin1=bsr.ReadInt();
            bomb_coin2=bsr.ReadInt();
            bomb_coin3=bsr.ReadInt();
            bomb_coin4=bsr.ReadInt();
            daily_coin=bsr.ReadUTF8WithLength();
            rainbow_coin=bsr.ReadInt();
            quick_start_loot=bsr.ReadUTF8WithLength();
            ad_reward=bsr.ReadUTF8WithLength();
            newbie_task_reward=bsr.ReadUTF8WithLength();
            version_update_reward=bsr.ReadUTF8WithLength();
            ad_reward_poor=bsr.ReadUTF8WithLength();
            cottage_difficult_down=bsr.ReadUTF8WithLength();
            sevenDaySignUnlock=bsr.ReadInt();
            DailyMissionUnlock=bsr.ReadInt();
            NewbieTaskUnlock=bsr.ReadInt();
            MagciUnlock=bsr.ReadInt();
            share_reward=bsr.ReadUTF8WithLength();
        }

        /// <summary>
        /// Fills properties from a list of XML nodes by comparing each node's Name with the
        /// property names. Every if is tested for every node, but the names all differ, so at most
        /// one matches. Unknown elements, comments (#comment) and text nodes (#text) match nothing
        /// and are skipped. The comparison is an exact, case-sensitive string match. Properties
        /// with no matching node keep their current value. If a name appears twice, the later node
        /// wins.
        /// </summary>
        public void InitAttributes(System.Xml.XmlNodeList nodeList)
        {
            for (int i = 0; i < nodeList.Count; i++)
            {
                if (nodeList[i].Name == "default_coin")
                {
                    // int.Parse reads the node's InnerXml. For example,
                    // <default_coin>500</default_coin> gives 500, and surrounding whitespace such
                    // as " 500 " is accepted. Text such as "5.5", or an empty element, throws
                    // FormatException, and a value above 2147483647 throws OverflowException. An
                    // exception ends the loop: fields set by earlier nodes stay changed and later
                    // fields are left untouched.
                    this.default_coin = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "life_limit")
                {
                    this.life_limit = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "life_time")
                {
                    this.life_time = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "treasure_time")
                {
                    this.treasure_time = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "treasure_price")
                {
                    this.treasure_price = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "treasure_item")
                {
                    // String fields take InnerXml directly, which is the element's inner markup.
                    // An escaped ampersand in the file stays as the five characters &amp;, and any
                    // child elements come through as tag text instead of being removed.
                    this.treasure_item = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "mission_reward")
                {
                    this.mission_reward = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "continue_cost")
                {
                    this.continue_cost = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "continue_reward")
                {
                    this.continue_reward = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "guide_reward")
                {
                    this.guide_reward = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "bag_unlock")
                {
                    this.bag_unlock = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "power_reveal_cost")
                {
                    this.power_reveal_cost = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "max_level")
                {
                    this.max_level = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "elimation_combo_pop")
                {
                    this.elimation_combo_pop = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "dailymission_reward")
                {
                    this.dailymission_reward = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "sign_reward")
                {
                    this.sign_reward = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "guide_mission")
                {
                    this.guide_mission = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "upgrade_hint_level")
                {
                    this.upgrade_hint_level = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "levelclear_step")
                {
                    this.levelclear_step = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "bomb_coin1")
                {
                    this.bomb_coin1 = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "bomb_coin2")
                {
                    this.bomb_coin2 = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "bomb_coin3")
                {
                    this.bomb_coin3 = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "bomb_coin4")
                {
                    this.bomb_coin4 = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "daily_coin")
                {
                    this.daily_coin = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "rainbow_coin")
                {
                    this.rainbow_coin = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "quick_start_loot")
                {
                    this.quick_start_loot = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "ad_reward")
                {
                    this.ad_reward = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "newbie_task_reward")
                {
                    this.newbie_task_reward = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "version_update_reward")
                {
                    this.version_update_reward = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "ad_reward_poor")
                {
                    this.ad_reward_poor = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "cottage_difficult_down")
                {
                    this.cottage_difficult_down = nodeList[i].InnerXml;
                }
                // These four unlock values are parsed as ints like the others. Node names must
                // match the property names exactly, including the capitals in sevenDaySignUnlock,
                // DailyMissionUnlock, NewbieTaskUnlock and MagciUnlock.
                if (nodeList[i].Name == "sevenDaySignUnlock")
                {
                    this.sevenDaySignUnlock = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "DailyMissionUnlock")
                {
                    this.DailyMissionUnlock = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "NewbieTaskUnlock")
                {
                    this.NewbieTaskUnlock = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "MagciUnlock")
                {
                    this.MagciUnlock = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "share_reward")
                {
                    this.share_reward = nodeList[i].InnerXml;
                }
            }
        }
        
    }
    /// <summary>
    /// A five-field record that follows the same XML-load and byte pattern as BaseValue, with the
    /// layout id, lastTime, reward, content, condition.
    /// </summary>
    public class CollectTemplate
    {
        /// <summary>
        /// Starts at 0 and is never checked by this class for uniqueness or range.
        /// </summary>
        private int _id;
        private int _lastTime;
        private string _reward;
        private string _content;
        private int _condition;

	    public int id
	    {
            get { return _id;}
            set { _id = value;}
	    }
	    public int lastTime
	    {
            get { return _lastTime;}
            set { _lastTime = value;}
	    }
	    public string reward
	    {
            get { return _reward;}
            set { _reward = value;}
	    }
	    public string content
	    {
            get { return _content;}
            set { _content = value;}
	    }
	    public int condition
	    {
            get { return _condition;}
            set { _condition = value;}
	    }

        /// <summary>
        /// Single-record wrapper: the int returned is the length of the array GetBuffer produced
        /// for these five fields.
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
        /// Overwrites all five properties. Bytes from a different record class would be read as
        /// int, int, string, string, int regardless.
        /// </summary>
        public void ToStruct(byte[] data)
        {
            ByteStreamReader bsr = new ByteStreamReader(data);
            ToStructReader(ref bsr);
            bsr.Dispose();
        }

        /// <summary>
        /// The layout is int, int, string, string, int. The final condition int sits after both
        /// strings, so it can be found only once both strings have been read. Swapping reward and
        /// content on one side alone would exchange their values without shifting the ints.
        /// </summary>
        public void ToDataSteamWriter(ref ByteStreamWriter bsw)
        {
            bsw.WriteInt(this.id);
            bsw.WriteInt(this.lastTime);
            bsw.WriteUTF8WithLength(this.reward);
            bsw.WriteUTF8WithLength(this.content);
            bsw.WriteInt(this.condition);
        }

        /// <summary>
        /// Mirrors the writer. A record written with id 7, lastTime 10, two strings and condition 2
        /// reads back as 7, 10, the two strings in the same order, then 2.
        /// </summary>
        public void ToStructReader(ref ByteStreamReader bsr)
        {
            id=bsr.ReadInt();
            lastTime=bsr.ReadInt();
            reward=bsr.ReadUTF8WithLength();
            content=bsr.ReadUTF8WithLength();
            condition=bsr.ReadInt();
        }

        /// <summary>
        /// id is handled like any other node. Nothing here checks that it is present, so on a new
        /// instance a missing id element leaves id at 0.
        /// </summary>
        public void InitAttributes(System.Xml.XmlNodeList nodeList)
        {
            for (int i = 0; i < nodeList.Count; i++)
            {
                if (nodeList[i].Name == "id")
                {
                    this.id = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "lastTime")
                {
                    this.lastTime = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "reward")
                {
                    this.reward = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "content")
                {
                    this.content = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "condition")
                {
                    this.condition = int.Parse(nodeList[i].InnerXml);
                }
            }
        }
        
    }
    /// <summary>
    /// A ten-field record: an int id, six strings, then unlock_gem, dungeon_model and free_times.
    /// It is loaded from XML and serialized in that same order.
    /// </summary>
    public class DungeonTemplate
    {
        /// <summary>
        /// Every string field below stays null until an XML node or a stream read assigns it.
        /// </summary>
        private int _id;
        private string _dungeon_name;
        private string _dungeon_des;
        private string _dungeon_icon;
        private string _dungeon_level;
        private string _dungeon_level_desc;
        private string _finish_reward;
        private int _unlock_gem;
        private string _dungeon_model;
        private int _free_times;

	    public int id
	    {
            get { return _id;}
            set { _id = value;}
	    }
	    public string dungeon_name
	    {
            get { return _dungeon_name;}
            set { _dungeon_name = value;}
	    }
	    public string dungeon_des
	    {
            get { return _dungeon_des;}
            set { _dungeon_des = value;}
	    }
	    public string dungeon_icon
	    {
            get { return _dungeon_icon;}
            set { _dungeon_icon = value;}
	    }
	    public string dungeon_level
	    {
            get { return _dungeon_level;}
            set { _dungeon_level = value;}
	    }
	    public string dungeon_level_desc
	    {
            get { return _dungeon_level_desc;}
            set { _dungeon_level_desc = value;}
	    }
	    public string finish_reward
	    {
            get { return _finish_reward;}
            set { _finish_reward = value;}
	    }
	    public int unlock_gem
	    {
            get { return _unlock_gem;}
            set { _unlock_gem = value;}
	    }
	    public string dungeon_model
	    {
            get { return _dungeon_model;}
            set { _dungeon_model = value;}
	    }
	    public int free_times
	    {
            get { return _free_times;}
            set { _free_times = value;}
	    }

        /// <summary>
        /// Wraps ToDataSteamWriter in a writer of its own and returns the length of the array
        /// obtained from GetBuffer before the writer is disposed.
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
        /// The reader is created from data, fully consumed by ToStructReader, then disposed. The
        /// record keeps only the property values.
        /// </summary>
        public void ToStruct(byte[] data)
        {
            ByteStreamReader bsr = new ByteStreamReader(data);
            ToStructReader(ref bsr);
            bsr.Dispose();
        }

        /// <summary>
        /// The layout is int id, six strings from dungeon_name to finish_reward, int unlock_gem,
        /// string dungeon_model, int free_times. Because six strings run together, one string added
        /// or dropped on either side lands unlock_gem on string bytes.
        /// </summary>
        public void ToDataSteamWriter(ref ByteStreamWriter bsw)
        {
            bsw.WriteInt(this.id);
            bsw.WriteUTF8WithLength(this.dungeon_name);
            bsw.WriteUTF8WithLength(this.dungeon_des);
            bsw.WriteUTF8WithLength(this.dungeon_icon);
            bsw.WriteUTF8WithLength(this.dungeon_level);
            bsw.WriteUTF8WithLength(this.dungeon_level_desc);
            bsw.WriteUTF8WithLength(this.finish_reward);
            bsw.WriteInt(this.unlock_gem);
            bsw.WriteUTF8WithLength(this.dungeon_model);
            bsw.WriteInt(this.free_times);
        }

        /// <summary>
        /// Reads the same ten fields in the writer's order. The ints come first, eighth and tenth,
        /// matching WriteInt in the writer.
        /// </summary>
        public void ToStructReader(ref ByteStreamReader bsr)
        {
            id=bsr.ReadInt();
            dungeon_name=bsr.ReadUTF8WithLength();
            dungeon_des=bsr.ReadUTF8WithLength();
            dungeon_icon=bsr.ReadUTF8WithLength();
            dungeon_level=bsr.ReadUTF8WithLength();
            dungeon_level_desc=bsr.ReadUTF8WithLength();
            finish_reward=bsr.ReadUTF8WithLength();
            unlock_gem=bsr.ReadInt();
            dungeon_model=bsr.ReadUTF8WithLength();
            free_times=bsr.ReadInt();
        }

        /// <summary>
        /// Matches nodes by exact name. For example, &lt;unlock_gem&gt;50&lt;/unlock_gem&gt; sets
        /// unlock_gem to 50 through int.Parse, and the same parse failures as in BaseValue apply to
        /// id, unlock_gem and free_times.
        /// </summary>
        public void InitAttributes(System.Xml.XmlNodeList nodeList)
        {
            for (int i = 0; i < nodeList.Count; i++)
            {
                if (nodeList[i].Name == "id")
                {
                    this.id = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "dungeon_name")
                {
                    this.dungeon_name = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "dungeon_des")
                {
                    this.dungeon_des = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "dungeon_icon")
                {
                    this.dungeon_icon = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "dungeon_level")
                {
                    // dungeon_level is a string property, so even all-digit content such as "3" is
                    // stored as text without int.Parse and cannot throw here.
                    this.dungeon_level = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "dungeon_level_desc")
                {
                    this.dungeon_level_desc = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "finish_reward")
                {
                    this.finish_reward = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "unlock_gem")
                {
                    this.unlock_gem = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "dungeon_model")
                {
                    this.dungeon_model = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "free_times")
                {
                    this.free_times = int.Parse(nodeList[i].InnerXml);
                }
            }
        }
        
    }
    /// <summary>
    /// A ten-field record with the layout id, name, des, icon, buy_price, discount, function,
    /// unlock_type, pre_unlock, model. It uses the same XML and byte methods as the other records.
    /// </summary>
    public class Item3DTemplate
    {
        private int _id;
        private string _name;
        private string _des;
        private string _icon;
        /// <summary>
        /// buy_price and discount are the only adjacent int fields in this record.
        /// </summary>
        private int _buy_price;
        private int _discount;
        private string _function;
        private string _unlock_type;
        private int _pre_unlock;
        private string _model;

	    public int id
	    {
            get { return _id;}
            set { _id = value;}
	    }
	    public string name
	    {
            get { return _name;}
            set { _name = value;}
	    }
	    public string des
	    {
            get { return _des;}
            set { _des = value;}
	    }
	    public string icon
	    {
            get { return _icon;}
            set { _icon = value;}
	    }
	    public int buy_price
	    {
            get { return _buy_price;}
            set { _buy_price = value;}
	    }
	    public int discount
	    {
            get { return _discount;}
            set { _discount = value;}
	    }
	    public string function
	    {
            get { return _function;}
            set { _function = value;}
	    }
	    public string unlock_type
	    {
            get { return _unlock_type;}
            set { _unlock_type = value;}
	    }
	    public int pre_unlock
	    {
            get { return _pre_unlock;}
            set { _pre_unlock = value;}
	    }
	    public string model
	    {
            get { return _model;}
            set { _model = value;}
	    }

        /// <summary>
        /// Serializes this record alone. The int returned is result.Length, taken after GetBuffer
        /// and before the writer is disposed.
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
        /// Rebuilds all ten properties from data. Any earlier values on this instance are
        /// overwritten, not merged.
        /// </summary>
        public void ToStruct(byte[] data)
        {
            ByteStreamReader bsr = new ByteStreamReader(data);
            ToStructReader(ref bsr);
            bsr.Dispose();
        }

        /// <summary>
        /// Writes the ten properties in declaration order, with ints at positions 1, 5, 6 and 9 and
        /// strings everywhere else. ToStructReader relies on exactly this pattern.
        /// </summary>
        public void ToDataSteamWriter(ref ByteStreamWriter bsw)
        {
            bsw.WriteInt(this.id);
            bsw.WriteUTF8WithLength(this.name);
            bsw.WriteUTF8WithLength(this.des);
            bsw.WriteUTF8WithLength(this.icon);
            bsw.WriteInt(this.buy_price);
            bsw.WriteInt(this.discount);
            bsw.WriteUTF8WithLength(this.function);
            bsw.WriteUTF8WithLength(this.unlock_type);
            bsw.WriteInt(this.pre_unlock);
            bsw.WriteUTF8WithLength(this.model);
        }

        /// <summary>
        /// Follows the writer's order. buy_price and discount are adjacent ints, so swapping them
        /// on one side would not misalign the stream but would silently exchange the two values.
        /// </summary>
        public void ToStructReader(ref ByteStreamReader bsr)
        {
            id=bsr.ReadInt();
            name=bsr.ReadUTF8WithLength();
            des=bsr.ReadUTF8WithLength();
            icon=bsr.ReadUTF8WithLength();
            buy_price=bsr.ReadInt();
            discount=bsr.ReadInt();
            function=bsr.ReadUTF8WithLength();
            unlock_type=bsr.ReadUTF8WithLength();
            pre_unlock=bsr.ReadInt();
            model=bsr.ReadUTF8WithLength();
        }

        /// <summary>
        /// Maps each node to a property by exact name. &lt;buy_price&gt;120&lt;/buy_price&gt; gives
        /// 120 through int.Parse, while name, des, icon, function, unlock_type and model keep their
        /// InnerXml text unchanged.
        /// </summary>
        public void InitAttributes(System.Xml.XmlNodeList nodeList)
        {
            for (int i = 0; i < nodeList.Count; i++)
            {
                if (nodeList[i].Name == "id")
                {
                    this.id = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "name")
                {
                    this.name = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "des")
                {
                    this.des = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "icon")
                {
                    this.icon = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "buy_price")
                {
                    this.buy_price = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "discount")
                {
                    this.discount = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "function")
                {
                    this.function = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "unlock_type")
                {
                    this.unlock_type = nodeList[i].InnerXml;
                }
                // pre_unlock is an int, so its element must hold whole-number text. Anything else
                // throws and ends the loop.
                if (nodeList[i].Name == "pre_unlock")
                {
                    this.pre_unlock = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "model")
                {
                    this.model = nodeList[i].InnerXml;
                }
            }
        }
        
    }
    /// <summary>
    /// An eight-field record with the layout id, name, des, icon, type, price, pile, dynamic. It is
    /// filled from XML or bytes like the other records.
    /// </summary>
    public class ItemTemplate
    {
        private int _id;
        private string _name;
        private string _des;
        private string _icon;
        private string _type;
        private int _price;
        private int _pile;
        /// <summary>
        /// dynamic is only a field name of type string here, not the C# dynamic type.
        /// </summary>
        private string _dynamic;

	    public int id
	    {
            get { return _id;}
            set { _id = value;}
	    }
	    public string name
	    {
            get { return _name;}
            set { _name = value;}
	    }
	    public string des
	    {
            get { return _des;}
            set { _des = value;}
	    }
	    public string icon
	    {
            get { return _icon;}
            set { _icon = value;}
	    }
	    public string type
	    {
            get { return _type;}
            set { _type = value;}
	    }
	    public int price
	    {
            get { return _price;}
            set { _price = value;}
	    }
	    public int pile
	    {
            get { return _pile;}
            set { _pile = value;}
	    }
	    /// <summary>
	    /// The property named dynamic is an ordinary string property, and the this. qualifier in
	    /// ToStructReader makes the reference plainly mean it.
	    /// </summary>
	    public string dynamic
	    {
            get { return _dynamic;}
            set { _dynamic = value;}
	    }

        /// <summary>
        /// The int returned is result.Length. It depends on the string contents, so records of this
        /// class can differ in size.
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
        /// Creates a reader over data, reads the eight fields in writer order and disposes the
        /// reader. This instance keeps the values.
        /// </summary>
        public void ToStruct(byte[] data)
        {
            ByteStreamReader bsr = new ByteStreamReader(data);
            ToStructReader(ref bsr);
            bsr.Dispose();
        }

        /// <summary>
        /// The layout is int id, four strings (name, des, icon, type), ints price and pile, then
        /// string dynamic. Any change must be mirrored in ToStructReader.
        /// </summary>
        public void ToDataSteamWriter(ref ByteStreamWriter bsw)
        {
            bsw.WriteInt(this.id);
            bsw.WriteUTF8WithLength(this.name);
            bsw.WriteUTF8WithLength(this.des);
            bsw.WriteUTF8WithLength(this.icon);
            bsw.WriteUTF8WithLength(this.type);
            bsw.WriteInt(this.price);
            bsw.WriteInt(this.pile);
            bsw.WriteUTF8WithLength(this.dynamic);
        }

        /// <summary>
        /// Reads the same eight fields. The this. prefix on the last assignment does not change the
        /// order or the data read.
        /// </summary>
        public void ToStructReader(ref ByteStreamReader bsr)
        {
            id=bsr.ReadInt();
            name=bsr.ReadUTF8WithLength();
            des=bsr.ReadUTF8WithLength();
            icon=bsr.ReadUTF8WithLength();
            type=bsr.ReadUTF8WithLength();
            price=bsr.ReadInt();
            pile=bsr.ReadInt();
            this.dynamic=bsr.ReadUTF8WithLength();
        }

        /// <summary>
        /// In this class type is a string, unlike MailTemplate.type, which is an int. So the text
        /// of a type element is kept unchanged here and cannot cause a parse failure.
        /// </summary>
        public void InitAttributes(System.Xml.XmlNodeList nodeList)
        {
            for (int i = 0; i < nodeList.Count; i++)
            {
                if (nodeList[i].Name == "id")
                {
                    this.id = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "name")
                {
                    this.name = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "des")
                {
                    this.des = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "icon")
                {
                    this.icon = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "type")
                {
                    this.type = nodeList[i].InnerXml;
                }
                // price and pile go through int.Parse. For example, <pile>99</pile> gives 99, and
                // non-integer or out-of-range text throws.
                if (nodeList[i].Name == "price")
                {
                    this.price = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "pile")
                {
                    this.pile = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "dynamic")
                {
                    this.dynamic = nodeList[i].InnerXml;
                }
            }
        }
        
    }
    /// <summary>
    /// A five-field record with the layout id, type, title, content, cdtime: three ints around two
    /// strings, loaded and serialized the same way as the other records.
    /// </summary>
    public class MailTemplate
    {
        private int _id;
        /// <summary>
        /// type is an int in this class, so its XML text must be a whole number.
        /// </summary>
        private int _type;
        private string _title;
        private string _content;
        private int _cdtime;

	    public int id
	    {
            get { return _id;}
            set { _id = value;}
	    }
	    public int type
	    {
            get { return _type;}
            set { _type = value;}
	    }
	    public string title
	    {
            get { return _title;}
            set { _title = value;}
	    }
	    public string content
	    {
            get { return _content;}
            set { _content = value;}
	    }
	    public int cdtime
	    {
            get { return _cdtime;}
            set { _cdtime = value;}
	    }

        /// <summary>
        /// Single-record wrapper around ToDataSteamWriter. It returns the length of the array
        /// obtained from GetBuffer.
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
        /// Replaces all five properties with values read from data in writer order.
        /// </summary>
        public void ToStruct(byte[] data)
        {
            ByteStreamReader bsr = new ByteStreamReader(data);
            ToStructReader(ref bsr);
            bsr.Dispose();
        }

        /// <summary>
        /// The layout is int id, int type, string title, string content, int cdtime. id and type
        /// are adjacent ints, so swapping them on one side would exchange the values without
        /// misaligning the strings.
        /// </summary>
        public void ToDataSteamWriter(ref ByteStreamWriter bsw)
        {
            bsw.WriteInt(this.id);
            bsw.WriteInt(this.type);
            bsw.WriteUTF8WithLength(this.title);
            bsw.WriteUTF8WithLength(this.content);
            bsw.WriteInt(this.cdtime);
        }

        /// <summary>
        /// Mirrors the writer. Bytes written for id 3, type 1, two strings and cdtime 60 read back
        /// as 3, 1, the two strings, then 60.
        /// </summary>
        public void ToStructReader(ref ByteStreamReader bsr)
        {
            id=bsr.ReadInt();
            type=bsr.ReadInt();
            title=bsr.ReadUTF8WithLength();
            content=bsr.ReadUTF8WithLength();
            cdtime=bsr.ReadInt();
        }

        /// <summary>
        /// Matches nodes by exact name. &lt;type&gt;2&lt;/type&gt; sets type to 2 through
        /// int.Parse, while title and content keep their InnerXml markup unchanged, including any
        /// escaped characters.
        /// </summary>
        public void InitAttributes(System.Xml.XmlNodeList nodeList)
        {
            for (int i = 0; i < nodeList.Count; i++)
            {
                if (nodeList[i].Name == "id")
                {
                    this.id = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "type")
                {
                    this.type = int.Parse(nodeList[i].InnerXml);
                }
                if (nodeList[i].Name == "title")
                {
                    this.title = nodeList[i].InnerXml;
                }
                if (nodeList[i].Name == "content")
                {
                    this.content = nodeList[i].InnerXml;
                }
                // cdtime is the last node checked but can appear anywhere in the list. Matching is
                // by name, not by position, unlike the byte layout.
                if (nodeList[i].Name == "cdtime")
                {
                    this.cdtime = int.Parse(nodeList[i].InnerXml);
                }
            }
        }
        
    }
    
}
