/*
 * Drives a newsletter sign-up panel. Awake hides the result and loading children, wires the close
 * and submit buttons, and filters keystrokes in the email field. Submitting posts the typed email
 * as a form field to a web script without waiting, and shows a loading spinner. When the upload
 * ends, the static completion handler turns a cancellation, an error or the reply body into a
 * string. It then queues the panel's callback on Dont_Destroy_Creator.mainThreadCaller, and that
 * callback hides the spinner and puts a message for the reply in the result panel.
 */
using System;
using System.Net;
using UnityEngine;
using UnityEngine.UI;

public class EndlessNewsletter : MonoBehaviour
{
    //--------------
    #region "ENUMS/STRUCTS"
    //--------------

    //----------------
    #region "DELEGATES"
    public delegate void DelVoid();
    /// <summary>
    /// Carries a reply string from the completion handler back to the panel's UI callback; it is
    /// also passed along as the upload's user state.
    /// </summary>
    public delegate void DelVoid_String(string str);
    #endregion
    //----------------

    #endregion
    //--------------

    //------------------------------
    #region "     PUBLIC FIELDS     "
    //------------------------------


    //----------------
    #region "CONSTANTS"
    private const string newletterPHP = "http://www.gamestudio.example/newsletter_emailGame.php";
    #endregion
    //----------------

    #endregion
    //------------------------------

    //--------------------------------
    #region "     EVENT FUNCTIONS     "
    //--------------------------------
    void Awake()
    {
        Setup_Newsletter();
    }
    #endregion
    //--------------------------------

    //---------------------------------
    #region "     SETUP FUNCTIONS     "
    //---------------------------------
    void Setup_Newsletter()
    {
        Transform Newsletter = transform;
        // Both overlays start hidden, so only the form shows until a submission is made.
        Newsletter.Find("Result").gameObject.SetActive(false);
        Newsletter.Find("Loading").gameObject.SetActive(false);
        Newsletter.Find("Result").Find("CloseBtn").GetComponent<EndlessNewsletter_Button_UI>().ClickFunc = delegate
        {
            Newsletter.Find("Result").gameObject.SetActive(false);
        };
        Newsletter.Find("SubmitBtn").GetComponent<EndlessNewsletter_Button_UI>().ClickFunc = delegate
        {
            DelVoid_String delGetString = delegate (string result)
            {
                Newsletter.Find("Loading").gameObject.SetActive(false);
                Newsletter.Find("Result").gameObject.SetActive(true);
                // The replies "0" and "1" get fixed messages, and "-1" is also what the completion
                // handler sends for a cancelled or failed upload.
                switch (result)
                {
                    case "-1":
                        Newsletter.Find("Result").Find("Label").GetComponent<Text>().text = "Error!";
                        break;
                    case "0":
                        Newsletter.Find("Result").Find("Label").GetComponent<Text>().text = "Email is not valid!";
                        break;
                    case "1":
                        Newsletter.Find("Result").Find("Label").GetComponent<Text>().text = "That email address has already been added to the mailing list.";
                        break;
                    // Any other reply is shown as it is and the close button is hidden, so the
                    // result overlay stays open.
                    default:
                        Newsletter.Find("Result").Find("Label").GetComponent<Text>().text = result;
                        Newsletter.Find("Result").Find("CloseBtn").gameObject.SetActive(false);
                        break;
                }
            };
            // Reads the full text of the input field. The upload returns before a reply
            // arrives, and the callback later hides the spinner shown below.
            Newsletter_Submit(Newsletter.Find("TxtEmail").GetComponent<InputField>().text, delGetString);
            Newsletter.Find("Loading").gameObject.SetActive(true);
        };
        InputField txtEmail = Newsletter.Find("TxtEmail").GetComponent<InputField>();
        // Each typed character passes through MyValidateEmail, and a zero char returned tells
        // Unity's InputField to drop it.
        txtEmail.onValidateInput = (txtEmail.onValidateInput += ((string input, int charIndex, char addedChar) => MyValidateEmail(addedChar)));
    }
    char MyValidateEmail(char charToValidate)
    {
        // Letters, digits and _ - @ . only; anything else, spaces included, is rejected.
        string validChars = "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ0123456789_-@.";
        if (validChars.IndexOf(charToValidate) == -1)
        {
            return (char)0;
        }
        return charToValidate;
    }
    #endregion
    //---------------------------------

    //------------------------
    #region "     OTHER     "
    //------------------------
    void Newsletter_Submit(string email, DelVoid_String delGetString)
    {
        Debug.Log("Newsletter_Submit: " + email);
        using (WebClient web = new WebClient())
        {
            try
            {
                web.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                System.Collections.Specialized.NameValueCollection data = new System.Collections.Specialized.NameValueCollection();
                data.Add("email", email);
                web.UploadValuesCompleted += ContactServerAsync_Completed;
                // The delegate rides along as user state so the static completion handler can find
                // the right callback.
                web.UploadValuesAsync(new Uri(newletterPHP), "POST", data, delGetString);
            }
            catch (WebException e)
            {
                Debug.Log(e.Message + "; Newsletter_Submit(" + email + ")");
            }
        }
    }
    public static void ContactServerAsync_Completed(object sender, UploadValuesCompletedEventArgs e)
    {
        DelVoid_String delGetString = (DelVoid_String)e.UserState;
        // Cancellation and transport errors both collapse to "-1", which the panel shows as
        // "Error!".
        if (e.Cancelled == true)
        {
            AddFuncToMainThreadCaller(delegate { delGetString("-1"); });
        }
        else if (e.Error != null)
        {
            AddFuncToMainThreadCaller(delegate { delGetString("-1"); });
        }
        else // Success!
        {
            // Reply bytes are decoded as ASCII; for example, the bytes for "1" become the string
            // "1", which shows the already-subscribed message.
            AddFuncToMainThreadCaller(delegate { delGetString(System.Text.Encoding.ASCII.GetString(e.Result)); });
        }
    }
    public static void AddFuncToMainThreadCaller(DelVoid func)
    {
        // Wraps the callback in MyUtils.DelVoid and appends it to a shared multicast delegate
        // instead of invoking it here.
        Dont_Destroy_Creator.mainThreadCaller += new MyUtils.DelVoid(func.Invoke);
    }
    #endregion
    //------------------------
}
