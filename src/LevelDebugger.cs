/*
 * Keeps board values as one comma-separated line of numbers in a text file under the persistent
 * data folder.
 */
using System.IO;
using UnityEngine;

// Saves and loads the colours on the board (debug keys 2 and 3 of the keypad).
public static class LevelDebugger
{
    static string GetPath(int cols, int rows)
    {
        // Each board size has its own file; 9 columns by 8 rows gives LevelDebugger_9x8.txt.
        return Application.persistentDataPath + "/LevelDebugger_" + cols + "x" + rows + ".txt";
    }

    public static void SaveMap(int[] items, int cols, int rows)
    {
        string[] values = new string[cols * rows];
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = items[i].ToString();
        }
        File.WriteAllText(GetPath(cols, rows), string.Join(",", values));
    }

    public static int[] LoadMap(int cols, int rows)
    {
        int[] items = new int[cols * rows];
        for (int i = 0; i < items.Length; i++)
        {
            // -1 means no saved value: every square when no file exists, and squares past a
            // shorter file's end.
            items[i] = -1;
        }
        string path = GetPath(cols, rows);
        if (!File.Exists(path))
        {
            return items;
        }
        string[] values = File.ReadAllText(path).Split(',');
        // Values past cols * rows in a longer file are ignored.
        for (int i = 0; i < values.Length && i < items.Length; i++)
        {
            items[i] = int.Parse(values[i]);
        }
        return items;
    }
}
