/*
 * Picks one of several fixed portrait screen shapes from the width-to-height ratio in Awake. It
 * then applies the position and scale changes that the serialized AndroidResize entries list for
 * that shape. Both arrays follow the same path: execute_resize walks entry, item and change, and
 * each change runs in its own coroutine so it can wait out its delay. remove_ads replays the
 * second array later, using the ratio already chosen in Awake. A null at any level is logged with
 * its hierarchy path and skipped, and the walk goes on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AndroidResizeManager : MonoBehaviour 
{
    /// <summary>
    /// Entries applied in Awake; an entry is used only when its aspect ratio equals the detected
    /// one.
    /// </summary>
    [SerializeField] private AndroidResize[] m_resize_list;

    /// <summary>
    /// Entries applied only when remove_ads is called, under the same ratio matching.
    /// </summary>
    [SerializeField] private AndroidResize[] m_resize_list_remove_ads;   

    private AndroidResize.AspectRatio m_ratio;
    
    // Use this for initialization
    void Awake() 
    {                
        float screen_width = Screen.width;
        float screen_height = Screen.height;
        
        // Width over height, so portrait screens give values below 1; a 480x800 screen gives 0.6
        // and takes the 3/5 branch.
        float aspect_ratio = screen_width / screen_height;

        // Mathf.Approximately allows only a tiny tolerance, so the ratio must match one of these
        // fractions almost exactly; a ratio between two listed shapes falls through to the final
        // else.
        if(Mathf.Approximately(aspect_ratio, (2f / 3f)))
        {
            m_ratio = AndroidResize.AspectRatio.HTCLegend_320x480;
        }
        else if(Mathf.Approximately(aspect_ratio, (3f / 5f)))
        {
            m_ratio = AndroidResize.AspectRatio.NexusOne_480x800;
        }
        else if(Mathf.Approximately(aspect_ratio, (9f / 16f))
             || Mathf.Approximately(aspect_ratio, (480f / 854f))
             || Mathf.Approximately(aspect_ratio, (768f / 1366f)))
        {
            m_ratio = AndroidResize.AspectRatio.Droid_480x854;
        }
        else if(Mathf.Approximately(aspect_ratio, (3f / 5f))
             || Mathf.Approximately(aspect_ratio, (15f / 25.6f)))
        {
            m_ratio = AndroidResize.AspectRatio.TegraTablet_600x1024;
        }
        else if(Mathf.Approximately(aspect_ratio, (5f/ 8f)))
        {
            m_ratio = AndroidResize.AspectRatio.Xoom_800x1280;
        }
        else
        {
            // m_ratio is left unchanged here, so only entries matching its current value are
            // applied.
            Debug.Log("No matching aspect ratio found, Resolution: " + screen_width + "x" + screen_height + ", Aspect Ratio: " + aspect_ratio + ", Defaulting to 400x800");
        }

        // Changes with no delay take effect during this call, since each coroutine runs up to its
        // first yield when started.
        execute_resize(m_resize_list);
    }
    
    public void remove_ads()
    {
        // Uses the m_ratio set in Awake, so this must only be called after Awake has run.
        execute_resize(m_resize_list_remove_ads);
    }

    /// <summary>
    /// Entries whose ratio differs from m_ratio are skipped silently, while nulls are warned about.
    /// Changes with no delay are applied at once, in list order.
    /// </summary>
    private void execute_resize(AndroidResize[] a_resize)
    {
        if(a_resize != null)
        {
            foreach(AndroidResize resize in a_resize)
            {
                if(resize != null)
                {
                    if(m_ratio == resize.get_aspect_ratio())
                    {
                        if(resize.get_resize_item_list() != null)
                        {
                            foreach(AndroidResizeItem item in resize.get_resize_item_list())
                            {
                                if(item != null)
                                {
                                    if(item.get_change_list() != null)
                                    {
                                        // The target comes from get_game_object, which may be a
                                        // different object from the item's own, so the warnings
                                        // below name the item's own path.
                                        if(item.get_game_object() != null)
                                        {
                                            foreach(AndroidResizeChange c in item.get_change_list())
                                            {
                                                if(c != null)
                                                {
                                                    // The Vector3 and float are passed by value, so
                                                    // later edits to the change do not reach a coroutine
                                                    // already waiting.
                                                    StartCoroutine(change_coroutine(item.get_game_object().transform, c.get_change_type(), c.get_change_values(), c.get_start_later()));
                                                }
                                                else
                                                {
                                                    Debug.LogWarning(GetGameObjectPath(item.gameObject) + " >>> change is null");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            Debug.LogWarning(GetGameObjectPath(item.gameObject) + " >>> m_game_object is null");
                                        }
                                    }
                                    else
                                    {
                                        Debug.LogWarning(GetGameObjectPath(item.gameObject) + " >>> m_change_list is null");
                                    }
                                }
                                else
                                {
                                    Debug.LogWarning(GetGameObjectPath(resize.gameObject) + " >>> item is null");
                                }
                            }
                        }
                        else
                        {
                            Debug.LogWarning(GetGameObjectPath(resize.gameObject) + " >>> m_resize_item_list is null");
                        }
                    }
                }
                else
                {
                    Debug.LogWarning(GetGameObjectPath(gameObject) + " >>> resize is null");
                }
            }
        }
        else
        {
            Debug.LogWarning(GetGameObjectPath(gameObject) + " >>> m_resize_list is null");
        }
    }

    /// <summary>
    /// A delay of zero or less applies the value in the same call that starts the coroutine; a
    /// positive delay first waits that many seconds of scaled game time.
    /// </summary>
    private IEnumerator change_coroutine(Transform target_transform, AndroidResizeChange.ChangeType type, Vector3 new_value, float delay)
    {
        if(delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        // Only the two listed change types do anything; any other value leaves the transform
        // untouched.
        switch(type)
        {
        case AndroidResizeChange.ChangeType.LocalPosition:
            {
                target_transform.localPosition = new_value;
            }
            break;

        case AndroidResizeChange.ChangeType.LocalScale:
            {
                target_transform.localScale = new_value;
            }
            break;
        }
    }
   
    /// <summary>
    /// Walks up through the parents, prepending each name, so a leaf "Button" under "Panel" under
    /// the root "UI" gives "/UI/Panel/Button".
    /// </summary>
    public static string GetGameObjectPath(GameObject obj)
    {
        string path = "/" + obj.name;

        while (obj.transform.parent != null)
        {
            obj = obj.transform.parent.gameObject;

            path = "/" + obj.name + path;
        }

        return path;
    }
}
