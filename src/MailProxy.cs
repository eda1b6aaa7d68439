/*
 * Holds the player's mail list and merges incoming mail into it. The list is stored as a hex
 * string of a count-prefixed byte stream, for both PlayerPrefs and the server. Each load and each
 * DAY_PASS sends an announcement request to the server, and adding or removing mail sends the
 * "MailGet" notification.
 */
using PureMVC.Patterns;
using System.Collections.Generic;
using UNetPkg;
using LanraRel;
using UnityEngine;

public class MailProxy : Proxy, IDataSyncable
{
    public List<Mail> mails;
    
    public MailProxy():base("MailProxy")
    {
        MessageDispatcher.AddObserver(ProcessDayPass, RSMessageType.DAY_PASS);
    }

    private void ProcessDayPass()
    {
        GetAnouncement();
    }

    public Mail GetMail(Mail_Type _type)
    {
        // Returns the first mail of the given type, or null.
        for(int i = 0; i < mails.Count; i++)
        {
            if (mails[i].mailType == _type)
            {
                return mails[i];
            }
        }
        return null;
    }

    public Mail GetMail(int _id)
    {
        for(int i = 0; i < mails.Count; i++)
        {
            if (mails[i].mailId == _id)
                return mails[i];
        }
        return null;
    }

    public void PushMail(Mail mail)
    {
        // A dynamic mail already present with the same id is updated in place and marked updated,
        // with no notification; any other mail is appended, so an id can appear twice.
        for (int i = 0; i < mails.Count; i++)
        {
            if (mails[i].mailId == mail.mailId && mails[i].isDynamic)
            {
                mails[i].param1 = mail.param1;
                mails[i].param2 = mail.param2;
                mails[i].param3 = mail.param3;
                mails[i].updated = true;
                return;
            }
        }
        mails.Add(mail);
        GameManager.GetSingleton().SendNotification("MailGet");
    }

    public void RemoveMail(Mail mail)
    {
        mails.Remove(mail);
        GameManager.GetSingleton().SendNotification("MailGet");
    }

    public void ClearDynamicMail()
    {
        // Walks backward because RemoveMail shrinks the list; it removes dynamic mails that were
        // not updated and sends one notification per removal.
        for (int i = mails.Count - 1; i >= 0; i--)
        {
            if (mails[i].isDynamic && !mails[i].updated)
                RemoveMail(mails[i]);
        }
    }

    public int GetMailCount()
    {
        return mails.Count;
    }


    public void SaveData()
    {
        string result = string.Empty;
        ToDataSteam(ref result);
        PlayerPrefs.SetString(PlayerPrefDefine.MAIL, result.ToString());
    }

    public void LoadData()
    {
        string data = PlayerPrefs.GetString(PlayerPrefDefine.MAIL);
        if (string.IsNullOrEmpty(data))
        {
            mails = new List<Mail>();
            
        }
        else
        {
            // ToStruct replaces mails with a new list.
            ToStruct(Utility.ToHexBytes(data));
        }
        // The announcement request goes out whether or not a save existed.
        GetAnouncement();
    }

    public void ToDataSteam(ref string result)
    {
        ByteStreamWriter bsw = new ByteStreamWriter();
        ToDataSteamWriter(ref bsw);
        result = Utility.ToHexString(bsw.GetBuffer());
        bsw.Dispose();
    }

    public void ToStruct(byte[] data)
    {
        ByteStreamReader bsr = new ByteStreamReader(data);
        ToStructReader(ref bsr);
        bsr.Dispose();
    }

    public void ToDataSteamWriter(ref ByteStreamWriter bsw)
    {
        if (mails == null)
        {
            // A null list is written as count 0 and reads back as an empty list.
            bsw.WriteShort(0);
        }
        else
        {
            // A short count comes first, then each mail in order; ToStructReader must read the
            // same layout.
            bsw.WriteShort(mails.Count);
            for (int i = 0; i < mails.Count; i++)
            {
                mails[i].ToDataSteamWriter(ref bsw);
            }
        }
    }

    public void ToStructReader(ref ByteStreamReader bsr)
    {
        short mailCount = bsr.ReadShort();
        // A fresh list replaces the current one, dropping any mail not in the data.
        mails = new List<Mail>(mailCount);
        for (int i = 0; i < mailCount; i++)
        {
            Mail mail = new Mail();
            mail.ToStructReader(ref bsr);
            mails.Add(mail);
        }
    }

    public string NetSaveData()
    {
        string result = string.Empty;
        ToDataSteam(ref result);
        return result;
    }

    public void RecoverFromNet(string data)
    {
        ToStruct(Utility.ToHexBytes(data));
    }

    /// <summary>
    /// 获得公告消息
    /// </summary>
    public void GetAnouncement()
    {
        MsgAnounceUp msg = new MsgAnounceUp();
        NetManager.Instance.SendData(0, PROTO_CODE.GET_ANOUNCE, msg.ToByte());
    }
}
