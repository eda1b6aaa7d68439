/*
 * Base serializer whose Serialize does nothing and whose Deserialize returns default(T).
 * Subclasses override them, and FileExists checks the path on disk.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;

public interface ISerializeFactory
{
    DataSerialize CreateSerialize();
}

public class DataSerialize
{
    public virtual void Serialize<T>(string filePath, T data)
    {

    }

    public virtual T Deserialize<T>(string filePath)
    {
        return default(T);
    }

    public bool FileExists(string filePath)
    {
        return File.Exists(filePath);
    }
}
