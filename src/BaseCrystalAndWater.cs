/*
 * Restarts the crystal animation and the water reset animation from their first frame.
 */
using UnityEngine;


public class BaseCrystalAndWater : MonoBehaviour
{
    public Animator crystalAnimator,waterAnimator;

    public void ResetCrystalAnimation()
    {
        crystalAnimator.Play("BigCrystal_Animation", -1, 0);

        waterAnimator.Play("ResetPlanet", -1, 0);
    }
   
}
