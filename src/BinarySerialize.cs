/*
 * Converts objects to and from hex text using BinaryFormatter. Serialize writes the hex through
 * its ref parameter rather than returning it. Deserialize takes hex text, not a file path. The
 * factory offers a shared static instance and also new instances.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

public class BinarySerizlized : DataSerialize
{
    public void Serialize<T>(T data,ref string ret)
    {
        using (MemoryStream st = new MemoryStream())
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(st, data);
            ret = Utility.ToHexString(st.ToArray());
        }
    }
    //注意serialize之前，整个结构有加入serialable标记
    //测试对泛型类的递归可用
    public override T Deserialize<T>(string data)
    {
        using (MemoryStream st = new MemoryStream())
        {
            // Position must be reset to 0 after writing, or the formatter would start reading at
            // the end of the stream.
            byte[] arrayData = Utility.ToHexBytes(data);
            st.Write(arrayData, 0, arrayData.Length);
            st.Flush();
            st.Position = 0;  //需要在读取之前，让position置于0。否则读取过的流，position已经在流的尾部，导致读取后无上正常结果。
                              // means : every new memory stream position is zero again, so can reuse the memorystrream in using.
            BinaryFormatter formatter = new BinaryFormatter();
            T x = (T)formatter.Deserialize(st);
            if (x != null)
            {
                return x;
            }
        }

        return default(T);
    }

}

public class BinarySerializeFactory : ISerializeFactory
{
    static BinarySerizlized serilizer;

    static BinarySerializeFactory()
    {
        serilizer = new BinarySerizlized();
    }

    /// <summary>
    /// Returns the single instance built by the static constructor, unlike CreateSerialize, which
    /// returns a new one on each call.
    /// </summary>
    public static BinarySerizlized GetSerilizer() 
    {
        return serilizer;
    }

    public DataSerialize CreateSerialize()
    {
        return new BinarySerizlized();
    }
}
