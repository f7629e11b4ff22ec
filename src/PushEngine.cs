/*
 * A component with no behaviour: its only member is an empty public constructor.
 */
using Umeng;
using UnityEngine;

public class PushEngine : MonoBehaviour
{

    public PushEngine()
    {

    }
}
