/*
 * Trail marker whose color property reads and writes its sprite's color, taking the first child's
 * SpriteRenderer when none is assigned.
 */
using UnityEngine;

public class Trail : MonoBehaviour
{
    public SpriteRenderer MySprite;

    public Color color
    {
        get { return MySprite.color; }
        set { MySprite.color = value; }
    }

    private void Awake()
    {
        if (MySprite == null)
        {
            MySprite = transform.GetChild(0).GetComponent<SpriteRenderer>();
        }
    }
}
