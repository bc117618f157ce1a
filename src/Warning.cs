/*
 * Toggles three indicator objects. The status properties read activeSelf, so an inactive parent
 * still reports true.
 */
using UnityEngine;

public class Warning : MonoBehaviour
{
    public GameObject Exclamation;
    public GameObject Upgrade;
    public GameObject NoWorker;

    public bool ExclamationStatus
    {
        get { return Exclamation.activeSelf; }
    }

    public bool NoWorkerStatus
    {
        get { return NoWorker.activeSelf; }
    }

    public void SetExclamation(bool value)
    {
        Exclamation.SetActive(value);
    }

    public void SetUpgrade(bool value)
    {
        Upgrade.SetActive(value);
    }

    public void SetNoWorker(bool value)
    {
        NoWorker.SetActive(value);
    }
}
