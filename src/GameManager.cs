/*
 * Holds an inspector-assigned AudioSource; its lifecycle methods do nothing.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public AudioSource audioSource;
    void Start()
    {

    }

    void Update()
    {

    }
}
