/*
 * Shares a rendered image of a question and answer card pair. Share reports an ItemShared event
 * and starts a coroutine on the scene's controller. The coroutine activates the share rig, has
 * ShareImageCreator lay out and snap the cards, waits for the texture, hands it to the share
 * plugin, then hides the rig.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShareController : MonoBehaviour
{

    public ShareImageCreator imageMaker;
    public UniShare unisharePlugin;
    public GameObject shareRoot;
    protected static ShareController _instance;
    string shareLink = "https://play.google.com/store/apps/details?id=com.card.game.goatinbox";

    /// <summary>
    /// Found in the scene on first use, then cached.
    /// </summary>
    protected static ShareController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<ShareController>();
            }
            return _instance;
        }
    }

    public static void Share(long question, long answer, string player)
    {
        Logger.Log("I SHARE " + new FavoritesEntry(question, answer) + " ; " + question + " / " + answer);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("questionId", question);
        parameters.Add("answerId", answer);
        EventManager.OnEvent(GameEvent.ItemShared, parameters, question + ":" + answer);

        instance.StartCoroutine(instance.shareCoroutine(question, answer, player));
    }

    protected IEnumerator shareCoroutine(long question, long answer, string player)
    {
        shareRoot.SetActive(true);
        yield return new WaitForSeconds(0.2f);

        // With the reference cleared, Snap makes a new texture without destroying one handed to
        // the plugin by an earlier share.
        imageMaker.uploadTexture = null;
        imageMaker.Init(question, answer, player);
        yield return new WaitForSeconds(0.2f);
        imageMaker.snap = true;
        // Init set didLoad to false, so this loop waits for the snap taken in a later render.
        while (!imageMaker.didLoad)
        {
            yield return new WaitForEndOfFrame();
        }

        if (!Application.isEditor)
        {
            unisharePlugin.shareTexture = imageMaker.uploadTexture;
            unisharePlugin.ShareText = "#Goat in a Box\n" + shareLink;
            unisharePlugin.ShareScreenshot();
        }
        yield return new WaitForSeconds(0.2f);
        shareRoot.SetActive(false);
    }


}
