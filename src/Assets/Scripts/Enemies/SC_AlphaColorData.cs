/*
 * Holds one Inspector-editable set of colour choices per body part, tied to an alpha state; the
 * eyelid and grunge colours stay serialized but are hidden in the Inspector.
 */
using UnityEngine;

namespace Assets.Scripts.Enemies
{
    // Annotation de la classe comme sérialisable pour l'afficher dans l'inspecteur Unity
    [System.Serializable]
    public class SC_AlphaColorData
    {
        public SC_EAlphaState alphaState;
        public SC_EAlphaColors hatColor;
        public SC_EAlphaColors pyramidColor;
        public SC_EAlphaColors armsColor;
        public SC_EAlphaColors bowtieColor;
        [HideInInspector] public SC_EAlphaColors eyelidColor;
        public SC_EAlphaColors pupilColor;
        public SC_EAlphaColors irisColor;
        public SC_EAlphaColors bricksColor;
        [HideInInspector] public SC_EAlphaColors grungeColor;
    }
}
