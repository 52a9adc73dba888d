/*
 * Marks a GameObject as a pool template. On Start it registers the GameObject under its
 * upper-cased name, then destroys only this component; the constants below are template keys.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class LA_AudioSourceTemplate : MonoBehaviour
{
    public const string DEFAULT = "DEFAULT";
    public const string IMPACT = "IMPACT";
    public const string ALARM = "ALARM";
    public const string SHORTRANGE = "SHORTRANGE";
    public const string LEVELVOICE = "VOICE";
    public const string OVERHEARDVOICE = "OVERHEARDVOICE";
    public const string RADIOMESSAGE = "RADIOMESSAGE";
    public const string PAGER = "PAGER";


    private void Start()
    {
        LA_AudioSourcePool.RegisterTemplate(name.ToUpper(), gameObject);
        Destroy(this);
    }
}
