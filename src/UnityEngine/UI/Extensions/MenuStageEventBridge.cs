/*
 * Holds a HorizontalScrollSnap reference and logs each stage number passed to DeliverCurrentStage.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class MenuStageEventBridge : MonoBehaviour
    {
        public HorizontalScrollSnap horizontalScrollSnap;


        void Start()
        {

        }

        public void DeliverCurrentStage(int stagetNumber)
        {
            Debug.Log("StageNo =" + stagetNumber);
        }
    }
}
