// The game server's plain stand-in, not a rebuilt server: answers each message code the game sends
// (PROTO_CODE) from the request and a small in-memory store per device id, in the field layout the
// game's Msg*Up classes write and its Msg*Down classes read. Supply, announcements, online
// activities, mails and the ad id come from the settings file (settings.json beside the program).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using LanraRel;

namespace GameServer
{
    public class Settings
    {
        public class Announcement { public int id; public string title; public string text; }
        public class Activity { public int id; public int type; public long time; }
        public class Mail { public string id; public string reward; public string header; public string content; }

        public string supply;
        public string adId;
        public List<Announcement> announcements = new List<Announcement>();
        public List<Activity> activities = new List<Activity>();
        public List<Mail> mails = new List<Mail>();

        public static Settings Load(string path)
        {
            return JsonSerializer.Deserialize<Settings>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true, ReadCommentHandling = JsonCommentHandling.Skip });
        }
    }

    public class Device
    {
        public bool Registered;
        public string Model, Version, Items, Name, Save;
        public int Level, Gold, Score;
        public bool Joined, Supplied;
        public List<string> Purchases = new List<string>();
        public List<string> DeletedMails = new List<string>();
    }

    public class Store
    {
        readonly Settings mSettings;
        public readonly Dictionary<string, Device> Devices = new Dictionary<string, Device>();
        public readonly List<int> Received = new List<int>();

        public Store(Settings settings)
        {
            mSettings = settings;
        }

        public Device Get(string uid)
        {
            lock (this)
            {
                Device d;
                if (!Devices.TryGetValue(uid, out d))
                    Devices[uid] = d = new Device();
                return d;
            }
        }

        // The reply to one message, or null for a code the game's server does not answer.
        public Message Answer(string uid, Message msg)
        {
            lock (this)
            {
                Received.Add(msg.Code);
                Device d = Get(uid);
                using (var r = new ByteStreamReader(msg.Data))
                using (var w = new ByteStreamWriter())
                {
                    switch (msg.Code)
                    {
                        case PROTO_CODE.REGIST:
                            d.Model = r.ReadUTF8WithLength();
                            r.ReadByte(); // platform
                            d.Version = r.ReadUTF8WithLength();
                            d.Registered = true;
                            w.WriteBool(true);
                            break;
                        case PROTO_CODE.GET_USERINFO:
                            w.WriteBool(!string.IsNullOrEmpty(d.Save));
                            if (!string.IsNullOrEmpty(d.Save))
                            {
                                w.WriteInt(d.Level);
                                w.WriteInt(d.Gold);
                                w.WriteUTF8WithLength(d.Items);
                                w.WriteUTF8WithLength(d.Name);
                                w.WriteUTF8WithLength(d.Save);
                            }
                            break;
                        case PROTO_CODE.SYNC_PLAYER: // also the pay sync, with the flag set and the sku
                            d.Model = r.ReadUTF8WithLength();
                            r.ReadUTF8WithLength(); // the device's time
                            d.Level = r.ReadInt();
                            d.Gold = r.ReadInt();
                            d.Version = r.ReadUTF8WithLength();
                            d.Items = r.ReadUTF8WithLength();
                            bool pay = r.ReadBool();
                            string sku = r.ReadUTF8WithLength();
                            if (pay)
                                d.Purchases.Add(sku);
                            r.ReadByte(); // platform
                            d.Save = r.ReadUTF8WithLength();
                            d.Name = r.ReadUTF8WithLength();
                            w.WriteBool(true);
                            break;
                        case PROTO_CODE.SYNC_TIME:
                            w.WriteLong(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                            break;
                        case PROTO_CODE.SUPPLY: // once per device
                            bool supply = !d.Supplied && !string.IsNullOrEmpty(mSettings.supply);
                            w.WriteBool(supply);
                            if (supply)
                                w.WriteUTF8WithLength(mSettings.supply);
                            d.Supplied = true;
                            break;
                        case PROTO_CODE.CANCEL_SAVE:
                            d.Save = null;
                            w.WriteBool(true);
                            break;
                        case PROTO_CODE.CHANGE_NAME:
                            string name = r.ReadUTF8WithLength();
                            bool same = Devices.Values.Any(o => o != d && o.Name == name);
                            if (!same)
                                d.Name = name;
                            w.WriteBool(same);
                            break;
                        case PROTO_CODE.SEND_RANK_SCORE:
                            r.ReadInt(); // rank type
                            d.Score = r.ReadInt();
                            w.WriteBool(true);
                            break;
                        case PROTO_CODE.GET_RANK:
                            var ranks = Devices.Values.Where(o => o.Joined).OrderByDescending(o => o.Score).ToList();
                            w.WriteInt(r.ReadInt());
                            w.WriteInt(1);
                            w.WriteShort(ranks.Count);
                            foreach (Device o in ranks)
                            {
                                w.WriteUTF8WithLength(string.IsNullOrEmpty(o.Name) ? "Player" : o.Name);
                                w.WriteInt(o.Score);
                            }
                            break;
                        case PROTO_CODE.GET_ACTIVITY:
                            w.WriteShort(mSettings.activities.Count);
                            foreach (var a in mSettings.activities)
                            {
                                w.WriteInt(a.id);
                                w.WriteInt(a.type);
                                w.WriteLong(a.time);
                            }
                            break;
                        case PROTO_CODE.GET_ANOUNCE:
                            w.WriteShort(mSettings.announcements.Count);
                            foreach (var a in mSettings.announcements)
                            {
                                w.WriteInt(a.id);
                                w.WriteUTF8WithLength(a.title);
                                w.WriteUTF8WithLength(a.text);
                            }
                            break;
                        case PROTO_CODE.GET_JOIN:
                            w.WriteBool(d.Joined);
                            break;
                        case PROTO_CODE.JOIN_SCORE: // 2: joined now, 4: joined before
                            w.WriteInt(d.Joined ? 4 : 2);
                            d.Joined = true;
                            break;
                        case PROTO_CODE.GET_AD_ID:
                            w.WriteUTF8WithLength(mSettings.adId);
                            break;
                        case PROTO_CODE.GET_MAIL:
                            var mails = mSettings.mails.Where(m => !d.DeletedMails.Contains(m.id)).ToList();
                            w.WriteShort(mails.Count);
                            foreach (var m in mails)
                            {
                                w.WriteUTF8WithLength(m.id);
                                w.WriteUTF8WithLength(m.reward);
                                w.WriteUTF8WithLength(m.header);
                                w.WriteUTF8WithLength(m.content);
                            }
                            break;
                        case PROTO_CODE.DELETE_MAIL:
                            d.DeletedMails.Add(r.ReadUTF8WithLength());
                            break;
                        default:
                            return null;
                    }
                    return new Message(msg.Code, w.GetBuffer());
                }
            }
        }
    }
}
