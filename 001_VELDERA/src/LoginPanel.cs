/*
 * Runs the login screen. OnEnter finds the username, password, IP and port fields, hides the
 * settings sub-panel, wires the buttons, and fills the fields from PlayerPrefs or built-in
 * defaults. Logging in is a two-step chain. First, the login button validates the fields, points
 * HttpManager at an HTTPS URL built from IP and port, and requests a public key. Then
 * getPublicKeyLoginEvent sends the credentials with that key, and loginEvent either sets the role
 * and pushes the select panel or shows a failure tip.
 */
using UnityEngine;
using TORTAVIANetWork;
using com.tornevex.tortavia.main.model.login;
using System;
using UnityEngine.UI;
using Newtonsoft.Json;
using common;
using Model.UI;
using VELDERA;

public class LoginPanel :BasePanel
{
    InputField Input_UserName;
    InputField Input_PassWord;

    InputField Input_IP;
    InputField Input_Port;

    Toggle Toggle_Remember;

    CanvasGroup SetPanel;

    public override void OnEnter()
    {
        base.OnEnter();
        FindTranform();
        AddListener();
        init();
    }

    /// <summary>
    /// Each field takes its saved PlayerPrefs value when the key exists, or a default otherwise;
    /// the port is stored under the key "point".
    /// </summary>
    void init()
    {
        //初始info 赋值
        Input_UserName.text = PlayerPrefs.HasKey("userName") ? PlayerPrefs.GetString("userName") : "demo";
        Input_PassWord.text = PlayerPrefs.HasKey("password") ? PlayerPrefs.GetString("password") : "<PASSWORD>";
        Input_IP.text = PlayerPrefs.HasKey("ip") ? PlayerPrefs.GetString("ip") : "203.0.113.10";
        Input_Port.text = PlayerPrefs.HasKey("point") ? PlayerPrefs.GetString("point") : "21854";
    }

    void FindTranform()
    {
        Input_UserName = TransformHelper.GetComponentByChildName<InputField>(this.transform, "Input_UserName");
        Input_PassWord = TransformHelper.GetComponentByChildName<InputField>(this.transform, "Input_PassWord");
        Input_IP = TransformHelper.GetComponentByChildName<InputField>(this.transform, "Input_IP");
        Input_Port = TransformHelper.GetComponentByChildName<InputField>(this.transform, "Input_Port");
        Toggle_Remember = TransformHelper.GetComponentByChildName<Toggle>(this.transform, "Toggle_Remember");

        SetPanel = TransformHelper.GetOrAddComponentInchild<CanvasGroup>(this.transform, "SetPanel");
        // The settings sub-panel starts hidden; Btn_Set toggles it.
        CanvasGroupManager.SetActive_cg(SetPanel, false, true);
    }

    void AddListener()
    {
        //登录按钮
        UIAddListenerManager.Find_AddListener(this.transform, "Btn_Login", () =>
        {
            if (InputCheck())
            {
                string ip = Input_IP.text;
                string point = Input_Port.text;
                // The base URL is rebuilt from the fields on every press, so edits made in the
                // settings panel take effect at the next login.
                string m_url = string.Format("https://{0}:{1}", ip, point);
                MonoSingleton<HttpManager>.Instance.BASE_URL = m_url;
                MonoSingleton<HttpManager>.Instance.getPublicKey(getPublicKeyLoginEvent);
                // The spinner stays up until LoginSuccess or LoginFailed closes all loading
                // panels.
                MonoSingleton<LoadingPanelManager>.Instance.CreateLoadingPanel_Circle(LoadingPanelType.LoadingPanel1_Circle, "");
            }
        });

        //设置按钮
        UIAddListenerManager.Find_AddListener(this.transform, "Btn_Set", () =>
        {
            CanvasGroupManager.SetActive_cg(SetPanel, !CanvasGroupManager.GetActive_cg(SetPanel), true);
        });

        //ip端口确认按钮
        UIAddListenerManager.Find_AddListener(this.transform, "Button_SetConfirm", () =>
        {
            // Only empty strings are checked; the panel closes once both IP and port are filled,
            // and the values are used at the next login.
            if (Input_IP.text == "")
                MonoSingleton<TipPanel_Text>.Instance.TipCreate_Text_auto("请输入IP地址", TipType_text.Tip_Text_Auto1);
            else if (Input_Port.text == "")
                MonoSingleton<TipPanel_Text>.Instance.TipCreate_Text_auto("端口号未输入", TipType_text.Tip_Text_Auto1);
            else
                CanvasGroupManager.SetActive_cg(SetPanel, false, true);
        });

        //取消设置按钮
        UIAddListenerManager.Find_AddListener(this.transform, "Button_SetCancel", () =>
        {
            CanvasGroupManager.SetActive_cg(SetPanel, false, true);
        });

        //选择记住切换事件
        UIAddListenerManager.Find_AddListener(this.transform, "Toggle_Remember", (bool ison) =>
        {
            //取消记住 删除已保存的账号
            if (!ison)
            {
                PlayerPrefs.DeleteKey("userName");
                PlayerPrefs.DeleteKey("password");
            }
        });

        //展示密码
        UIAddListenerManager.Find_AddListener(this.transform, "Btn_Show", (bool ison) =>
        {
            // ForceLabelUpdate redraws the shown text with the new content type, masked or plain.
            Input_PassWord.contentType = ison ? InputField.ContentType.Standard : InputField.ContentType.Password;
            Input_PassWord.ForceLabelUpdate();
        });
    }

    /// <summary>
    /// Checks username, password, IP and port in that order and stops at the first empty one with a
    /// tip; text made only of whitespace passes.
    /// </summary>
    bool InputCheck()
    {
        if (string.IsNullOrEmpty(Input_UserName.text))
        {
            MonoSingleton<TipsPanel_Btn>.Instance.CreateTip_OneBtn("账号未输入", TipsPanelType_OneBtn.TipPanel_OneBtn1, true);
            return false;
        }

        if (string.IsNullOrEmpty(Input_PassWord.text))
        {
            MonoSingleton<TipsPanel_Btn>.Instance.CreateTip_OneBtn("密码未输入", TipsPanelType_OneBtn.TipPanel_OneBtn1, true);
            return false;
        }

        if (string.IsNullOrEmpty(Input_IP.text))
        {
            MonoSingleton<TipsPanel_Btn>.Instance.CreateTip_OneBtn("IP未输入", TipsPanelType_OneBtn.TipPanel_OneBtn1, true);
            return false;
        }

        if (string.IsNullOrEmpty(Input_Port.text))
        {
            MonoSingleton<TipsPanel_Btn>.Instance.CreateTip_OneBtn("端口未输入", TipsPanelType_OneBtn.TipPanel_OneBtn1, true);
            return false;
        }


        return true;
    }

    public void getPublicKeyLoginEvent(string code, RspPublicKey rspPublicKey)
    {
        // On code "0", the key and the current field text go to login, whose result comes back in
        // loginEvent.
        if (("0").Equals(code))
        {
            string publicKey = rspPublicKey.publicKeyStr;
            string userName = Input_UserName.text;
            string password = Input_PassWord.text;
            MonoSingleton<HttpManager>.Instance.login(userName, password, publicKey, loginEvent);
        }
        else
        {
            Debug.Log(code);
            UnityEngine.Debug.Log("公钥获取错误");
            LoginFailed(code);
        }
    }

    public void loginEvent(string code, RspLoginBean rspLoginBean)
    {
        if (("0").Equals(code))
        {
            LoginSuccess(rspLoginBean);
        }
        else
        {
            // Cookies are cleared only when login itself fails, not when the key request fails.
            HttpHelper.Instance.clearCookies();
            LoginFailed(code);
        }
    }
     
    void LoginSuccess(RspLoginBean rspLoginBean)
    {
        MonoSingleton<LoadingPanelManager>.Instance.CloseAllLoadingPanel();
        // Enum.ToObject turns the numeric role into a RoleType without checking that it is a
        // defined member.
        MonoSingleton<GameManagerRebuild>.Instance.roleType = (RoleType)Enum.ToObject(typeof(RoleType), rspLoginBean.role);
        MonoSingleton<UIFramework.PanelManager>.Instance.Push(MainPanelType.SelectPanel);

        Debug.Log("login success");

        // With Remember on, the username, IP and port are saved and any stored password key is
        // removed; with it off, nothing is written here.
        if (Toggle_Remember.isOn)
        {
            PlayerPrefsHelper.PlayerPrefs_Set(Input_UserName.text, "userName");
            //密码不保存 删除旧版本保存的密码
            PlayerPrefs.DeleteKey("password");
            PlayerPrefsHelper.PlayerPrefs_Set(Input_IP.text, "ip");
            PlayerPrefsHelper.PlayerPrefs_Set(Input_Port.text, "point");

            PlayerPrefs.Save();

        }

    }

    void LoginFailed(string code)
    {
        Debug.LogError("login failed");
        MonoSingleton<LoadingPanelManager>.Instance.CloseAllLoadingPanel();
        // Code "1001" gets a timeout message; any other code gets a generic message asking the
        // user to check their input.
        if (("1001").Equals(code))
            MonoSingleton<TipsPanel_Btn>.Instance.CreateTip_OneBtn("请求超时,检查网络", TipsPanelType_OneBtn.TipPanel_OneBtn1, true);
        else
            MonoSingleton<TipsPanel_Btn>.Instance.CreateTip_OneBtn("登陆失败  检查账号,密码,ip,端口是否输入正确", TipsPanelType_OneBtn.TipPanel_OneBtn1, true);
    }
}
