/*
 * Abstract MonoBehaviour for resource loaders: subclasses implement LoadResoure, and the protected
 * helpers load assets by path from Unity's Resources folders.
 */
using UnityEngine;

public abstract class BaseResLoader : MonoBehaviour {

	public abstract Object LoadResoure(string bundleName,string localPath);

	protected Object LoadAssertBundle(string bundleName,string localPath)
	{
		// The file name is the text after the last '/', so "ui/icons/coin" gives "coin"; with no
		// '/', LastIndexOf returns -1 and the whole path is used.
		return LoadAssertBundle(localPath.Substring(localPath.LastIndexOf('/')+1),bundleName,localPath);
	}

	

	protected Object LoadAssertBundle(string fileName,string bundleName,string localPath)
	{
			return Resources.Load(localPath);
	}
}
