/*
 * A placed block that holds child blocks (loop or if): its child container, its children, and the
 * bottom collider and line indicator that mark the slot after it.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IWithChildActionBlockAnswer
{
    GameObject GetChildParent();
    List<Transform> GetCurrentChildCommandList();
    GameObject GetBottomLineIndicatorObject();
    BoxCollider GetBottomBoxCollider();
    LCActionBlocksAnswer GetActionBlocksAnswerComponent();
}
