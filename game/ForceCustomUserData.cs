/*
 * Start and Update are empty, so attaching this component has no effect.
 */
using UnityEngine;

public class ForceCustomUserData : MonoBehaviour {

    void Start () {

    }

    void Update () {

    }
}
