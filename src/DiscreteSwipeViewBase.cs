/*
 * Contract a DiscreteSwipeModel drives: it calls Init, then reads the item count, then calls Swipe
 * and Reset as the index changes.
 */
using UnityEngine;
using Dallatix;

public abstract class DiscreteSwipeViewBase : MonoBehaviour
{
    public abstract int GetNoOfSwipeObject();
    public abstract void Init(int initialSwipeIndex, params object[] additionalInfos);
    public abstract void Reset(int initialSwipeIndex);
    public abstract void Swipe(DiscreteSwipeModel.SwipeDirection direction, int fromSwipeIndex, int toSwipeIndex);
}
