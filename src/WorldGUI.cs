/*
 * A MonoBehaviour that declares no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldGUI : MonoBehaviour
{
}
