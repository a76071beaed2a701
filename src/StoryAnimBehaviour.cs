/*
 * Declares an empty StateMachineBehaviour subclass for Animator states.
 */
using UnityEngine;

public class StoryAnimBehaviour : StateMachineBehaviour
{
}
