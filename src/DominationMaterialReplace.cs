/*
 * Pairs a domination material with its replacement material, with no behaviour.
 */
using UnityEngine;

public class DominationMaterialReplace : MonoBehaviour
{
    public Material materialDomination;
    public Material materialDominationReplace;
}
