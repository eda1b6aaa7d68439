/*
 * Picks the game's language, maps it to a numeric index, a short code and a title variant, and
 * loads the matching UI atlas from Resources. Start registers the static instance, keeps the
 * object across scene loads and uses the inspector value unless it is Unknown, in which case the
 * device language is used. Each later LoadLocalization call repeats the mapping, reloads the
 * external base text set if one was loaded, and broadcasts "LanguageChange" once a StateManager
 * exists.
 */
using UnityEngine;

public class LocalizationManager : MonoBehaviour
{
	private static LocalizationManager _instance;
	
	public static LocalizationManager Instance
	{
		get
		{
			return _instance;
		}
	}
	
	/// <summary>
	/// Inspector override; Unknown means Start falls back to Application.systemLanguage.
	/// </summary>
	public SystemLanguage systemLanguage;

	public int currnetLanguage;
	public string curLang;

	public UIAtlas curAtlas;

	public string curExplosionTitle;
	// Use this for initialization
	void Start () 
	{
		_instance = this;
		DontDestroyOnLoad(gameObject);
		if (systemLanguage == SystemLanguage.Unknown)
			Instance.LoadLocalization(Application.systemLanguage);
		else
			Instance.LoadLocalization(systemLanguage);
	}
	
	void OnDestroy()
	{
		_instance = null;
	}
	
	public void LoadLocalization(SystemLanguage lan)
	{
		systemLanguage = lan;
        // Languages not listed take the default branch, so Japanese, for example, gives index 0
        // and "EN". All three Chinese variants share index 5 and "CN".
        switch (systemLanguage)
        {
            case SystemLanguage.English:
                currnetLanguage = 0;
				curLang = "EN";
				curExplosionTitle = "A";
                break;
            case SystemLanguage.German:
                currnetLanguage = 1;
				curLang = "GE";
				curExplosionTitle = "A";
                break;
            case SystemLanguage.Spanish:
                currnetLanguage = 2;
				curLang = "SP";
				curExplosionTitle = "A";
                break;
            case SystemLanguage.French:
                currnetLanguage = 4;
				curLang = "FR";
				curExplosionTitle = "A";
                break;
            case SystemLanguage.Portuguese:
                currnetLanguage = 3;
				curLang = "PU";
				curExplosionTitle = "A";
                break;
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
            case SystemLanguage.Chinese:
                currnetLanguage = 5;
				curLang = "CN";
				curExplosionTitle = "C";
                break;
            default:
                currnetLanguage = 0;
				curLang = "EN";
				curExplosionTitle = "A";
                break;
        }

		// The path is built from curLang, so French loads "Prefabs/Atlas/Localization/FR". The
		// as-cast leaves curAtlas null if that asset is missing or is not a UIAtlas.
		curAtlas = Resources.Load("Prefabs/Atlas/Localization/"+curLang,typeof(UIAtlas)) as UIAtlas;

        // The text set is reloaded only when one is already loaded (curSet >= 0).
        if (ExternalTextManager.GetSingleton().curSet >= 0)
        {
            ExternalTextManager.GetSingleton().LoadBaseTextSet(-1);
        }
        if(StateManager.Instance != null)
			GameManager.GetSingleton().SendNotification("LanguageChange");
	}
}
