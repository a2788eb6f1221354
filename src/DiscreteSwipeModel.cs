/*
 * Keeps the current index of a list of items the user swipes through and tells a
 * DiscreteSwipeViewBase to animate each move. The swipe style turns a direction into an index
 * change, and the destination is bounds-checked; only then does the view swipe and the index
 * update. The item count is read from the view once, right after its Init, so the view must know
 * its item count at that point.
 */
using UnityEngine;
using Dallatix;

public class DiscreteSwipeModel
{
    public enum SwipeDirection{
        Left, Right
    }

    public enum SwipeStyle{
        LeftToRight, LeftToRightCyclic
    }

    private enum SwipeIndexChangeMethod
    {
        Undefined, 
        IncreaseOne,
        DecreaseOne,
        Head,
        Tail
    }

    private DiscreteSwipeViewBase view;

    private int noOfSwipeObject;
    private SwipeStyle swipeStyle;
    private int initialSwipeIndex;
    private int currentSwipeIndex;

    public DiscreteSwipeModel(DiscreteSwipeViewBase view, SwipeStyle swipeStyle, int initialSwipeIndex, params object[] viewAdditionalInfos){

        this.view = view;

        this.swipeStyle = swipeStyle;
        this.initialSwipeIndex = initialSwipeIndex;

        this.currentSwipeIndex = initialSwipeIndex;

        view.Init(currentSwipeIndex, additionalInfos : viewAdditionalInfos);

        noOfSwipeObject = view.GetNoOfSwipeObject();
    }

    public void ResetSwipe(){
        currentSwipeIndex = initialSwipeIndex;

        view.Reset(currentSwipeIndex);
    }

    /// <summary>
    /// Try the swipe. If a swipe can be handled, then return true.
    ///     otherwise, return false and do nothing
    /// </summary>
    public bool TrySwipe(SwipeDirection direction)
    {
		SwipeIndexChangeMethod swipeIndexChangeMethod = GetSwipeIndexChangeMethod(swipeStyle, direction);
		if(swipeIndexChangeMethod == SwipeIndexChangeMethod.Undefined){
            Debug.LogWarning("swipeIndexChangeMethod == Undefined. Do not swipe.");
            return false;
        }  


        // An index of -1 from GetDestSwipeIndex means out of bounds; e.g. LeftToRight at index 0
        // swiping Left gives -1, so nothing moves and false is returned.
        int destSwipeIndex = GetDestSwipeIndex(currentSwipeIndex, swipeIndexChangeMethod);
        if (destSwipeIndex < 0)
        {
            Debug.LogWarning("destSwipeIndex < 0. Do not swipe.");
            return false;
        }
        
        Swipe(direction, currentSwipeIndex, destSwipeIndex);

        return true;
    }

    /// <summary>
    /// Runs the same index calculation as TrySwipe without moving, so it is true exactly when
    /// TrySwipe in that direction would return false.
    /// </summary>
    public bool GetHasReachedEnd(SwipeDirection direction){
        int dest = GetDestSwipeIndex(currentSwipeIndex, GetSwipeIndexChangeMethod(swipeStyle, direction));
        if(dest < 0){
            return true;
        }
        else{
            return false;
        }
    }

	public int GetCurrentSwipeIndex(){
		return currentSwipeIndex;
	}

	/// <summary>
	/// Reads the currentSwipeIndex field, not a parameter, to detect the ends in the cyclic style.
	/// Example with 4 items: at index 3 Right gives Head (index 0), and at index 0 Left gives Tail
	/// (index 3); with a single item, Right at index 0 gives Head, a swipe from 0 to 0.
	/// </summary>
	private SwipeIndexChangeMethod GetSwipeIndexChangeMethod(SwipeStyle style, SwipeDirection direction){

		switch(style){
		case SwipeStyle.LeftToRight:
			switch(direction){
			case SwipeDirection.Left : return SwipeIndexChangeMethod.DecreaseOne;
			case SwipeDirection.Right : return SwipeIndexChangeMethod.IncreaseOne;
			}
			break;	
		
		case SwipeStyle.LeftToRightCyclic:
			switch(direction){
			case SwipeDirection.Left : //Swipe left
				if(currentSwipeIndex == 0){
					//tail
					return SwipeIndexChangeMethod.Tail;	
				}	

				return SwipeIndexChangeMethod.DecreaseOne;

			case SwipeDirection.Right : //Swipe right
				if(currentSwipeIndex == noOfSwipeObject - 1){
					//head
					return SwipeIndexChangeMethod.Head;
				}

				return SwipeIndexChangeMethod.IncreaseOne;
			}
			break;
		}	

		return SwipeIndexChangeMethod.Undefined;
	}

	private int GetDestSwipeIndex(int fromSwipeIndex, SwipeIndexChangeMethod swipeIndexChangeMethod){
		
		int destSteinIndex = -1;
	
		switch(swipeIndexChangeMethod){
		case SwipeIndexChangeMethod.IncreaseOne: 
			destSteinIndex = fromSwipeIndex + 1;
			break;
		case SwipeIndexChangeMethod.DecreaseOne:
			destSteinIndex = fromSwipeIndex - 1;
			break;
		case SwipeIndexChangeMethod.Head:
			destSteinIndex = 0;
			break;
		case SwipeIndexChangeMethod.Tail:
			destSteinIndex = (noOfSwipeObject - 1);
			break;
		}

		//Check if out of bound
		if(destSteinIndex < 0 || destSteinIndex >= noOfSwipeObject){
			return -1;
		}

		return destSteinIndex;
	}

	#region View Actions

	private void Swipe(SwipeDirection direction, int fromSwipeIndex, int toSwipeIndex){
        Debug.Log ("Do Swipe : swipe index : " + fromSwipeIndex + " -> " + toSwipeIndex);

        // The view is told first, while currentSwipeIndex still holds the old index.
        view.Swipe(direction, fromSwipeIndex, toSwipeIndex);
        currentSwipeIndex = toSwipeIndex;
	}

	#endregion
}
