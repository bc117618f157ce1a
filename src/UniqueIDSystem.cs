/*
 * Hands out sequential integer IDs from a counter starting at zero through the static GetID, which
 * needs the Shared instance awake.
 */
using UnityEngine;

public class UniqueIDSystem : MonoBehaviour
{
    public static UniqueIDSystem Shared;

    private int _ids;

    void Awake()
    {
        if (Shared != null)
        {
            Destroy(gameObject);
            return;
        }

        Shared = this;
        _ids = 0;
    }

    public static int GetID()
    {
        int newId = Shared._ids;
        Shared._ids++;
        return newId;
    }
}
