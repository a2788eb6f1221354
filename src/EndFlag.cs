/*
 * Exposes the end flag's Cloth component to other scripts.
 */
using UnityEngine;

public class EndFlag : MonoBehaviour
{
    [SerializeField] public Cloth flagCloth;
}
