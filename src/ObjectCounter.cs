/*
 * Debug handler run on pointer release. It prints object counts, then turns off each enabled UI
 * Outline, Shadow and Animator on active objects, counting how many it switched off. Finally it
 * sets the target frame rate to 60.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ObjectCounter : MonoBehaviour, IPointerUpHandler{


    public void OnPointerUp(PointerEventData eventData)
    {
        // FindObjectsOfTypeAll also returns inactive objects, prefabs and other loaded assets, so
        // this count is usually higher than the active count below.
        GameObject[] allObjects = Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[];
        print("GameObjects in scene: " + allObjects.Length);


        GameObject[] objects = FindObjectsOfType<GameObject>();
        print("Active GameObjects in scene: " + objects.Length);

        print("-----------------------------------------------");

        //Turn off outlines
        Outline[] outlines = FindObjectsOfType<Outline>();
        print("Outlines in scene: " + outlines.Length);


        int outlineCount = 0;
        for (int i = 0; i < outlines.Length; i++)
        {
            if (outlines[i].enabled)
            {
                outlineCount++;
                // Outline derives from Shadow, so outlines disabled here are found again by the
                // shadow search but are not counted a second time, because they are no longer
                // enabled.
                outlines[i].enabled = false;
            }
        }
        print("Outline enabled in scene: " + outlineCount);

        print("-----------------------------------------------");


        //Turn off shadows
        Shadow[] shadows = FindObjectsOfType<Shadow>();
        print("Shadows in scene: " + shadows.Length);

        int shadowCount = 0;
        for (int i = 0; i < shadows.Length; i++)
        {
            if (shadows[i].enabled)
            {
                shadowCount++;
                shadows[i].enabled = false;
            }
        }
       
        print("Shadows enabled in scene: " + shadowCount);

        print("-----------------------------------------------");


        //Turn off animations
        Animator[] animations = FindObjectsOfType<Animator>();
        print("Animators in scene: " + animations.Length);

        int animationCount = 0;
        for (int i = 0; i < animations.Length; i++)
        {
            if (animations[i].enabled)
            {
                animationCount++;
                animations[i].enabled = false;
            }
        }

        print("Animators enabled in scene: " + animationCount);



        //Set target frame rate
        Application.targetFrameRate = 60;

    }
}
