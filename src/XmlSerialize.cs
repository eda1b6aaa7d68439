/*
 * Reads and writes objects as XML files with XmlSerializer.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;

public class XmlSerialize : DataSerialize
{
    public override void Serialize<T>(string filePath, T data)
    {
        using (XmlTextWriter tmp = new XmlTextWriter(filePath, null))
        {
            // Uses the runtime type of data, so a derived object is written with its own members.
            XmlSerializer xs = new XmlSerializer(data.GetType());
            xs.Serialize(tmp, data);
        }
    }

    public override T Deserialize<T>(string filePath)
    {
        if (!FileExists(filePath))
        {
            return default(T);
        }

        // A missing file returns default(T). Setting XmlResolver to null stops external references
        // in the file from being resolved.
        using(XmlReader xr = new XmlTextReader(filePath) { XmlResolver = null })
        {
            XmlSerializer xs = new XmlSerializer(typeof(T));
            T x = (T)xs.Deserialize(xr);
            if (x != null)
            {
                return x;
            }
        }

        return default(T);
    }
}

public class XmlSerializeFactory : ISerializeFactory
{
    public DataSerialize CreateSerialize()
    {
        return new XmlSerialize();
    }
}
