/*
 * An empty MonoBehaviour that holds no state and defines no behaviour.
 */
using System;
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

namespace Assets.Scripts.MapGeneration
{
    public class SC_MapGenerator : MonoBehaviour
    {

    }
}
