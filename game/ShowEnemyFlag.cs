/*
 * Starts hidden, then each frame shows its sprite only while App.isEnemyExist is true.
 */
using UnityEngine;

using VelriNex;

public class ShowEnemyFlag : MonoBehaviour {
    SpriteRenderer sr;

    void Start()
    {
        sr = GetComponent< SpriteRenderer >();
        sr.enabled = false;
    }

    void Update()
    {

        sr.enabled = App.isEnemyExist;
    }
}
