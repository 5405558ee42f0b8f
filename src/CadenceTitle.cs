/*
 * Shows the intro title in the current language. The whole object is active only in Intro mode,
 * and a language change turns on one of three title objects.
 */
using UnityEngine;

public class CadenceTitle : MonoBehaviour
{
    public GameObject title_en;
    public GameObject title_ja;
    public GameObject title_zh_sc;
    private SettingsPModel settingsPModel;
    public void Start()
	{
	    Main.GetView<ViewController>().mode.Bind(OnViewModeChanged);
        settingsPModel = Main.GetView<SettingsPModel>();
        settingsPModel.lang.Bind(OnLanguageChanged);
    }

    private void OnLanguageChanged(string langCode)
    {
        Debug.Log("Title language changed to "+langCode);
        // All three are hidden first, so exactly one stays active after the switch.
        title_en.gameObject.SetActive(false);    
        title_ja.gameObject.SetActive(false);    
        title_zh_sc.gameObject.SetActive(false);    

        switch(langCode){
            case "ja":
                title_ja.gameObject.SetActive(true);    
                break;
            case "zh-CN":
                title_zh_sc.gameObject.SetActive(true);    
                break;
            // Any other code, null included, falls back to English, and "zh-CN" is the only
            // Chinese code matched.
            default:
                title_en.gameObject.SetActive(true);    
                break;
        }

    }

    private void OnViewModeChanged(ViewController.Modes mode)
	{
		gameObject.SetActive(mode == ViewController.Modes.Intro);
	}
}
