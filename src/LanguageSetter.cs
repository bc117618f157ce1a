/*
 * Writes the localized text for DesiredString into this object's Text at Start and on every
 * language change; without a Text the component disables itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageSetter : MonoBehaviour
{
    public string DesiredString;

    private Text _textToSet;

    private void Awake()
    {
        _textToSet = transform.GetComponent<Text>();

        if(_textToSet == null)
        {
            enabled = false;
        }
    }

    void Start()
    {
        LanguageLoader.Subscribe(this);
        UpdateLabel();
    }

    public void UpdateLabel()
    {
        _textToSet.text = LanguageLoader.GetString(DesiredString);
    }
}
