/*
 * Opens the PanelApp scene and checks the login panel's first state and its input checks. The
 * first test reads the default user name, address and port, then empties the user name and the IP
 * field in turn to see which tip each empty field raises. It checks that the settings panel stays
 * open after a refused confirm and that the password field masks its text unless Btn_Show is on.
 * The second test destroys the login panel through UIManager.DestoryUI and checks that its object
 * is gone one frame later.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace VELDERA.Tests
{
    public class PanelAppStartTests : TestPlayer
    {
        [Fact]
        public void StartShowsLoginWithDefaultsAndChecksInput()
        {
            runner.Open("PanelApp");

            Assert.True(Shown("Canvas/LoginPanel"));
            Assert.Equal("demo", Get<InputField>("Canvas/LoginPanel/Input_UserName").text);
            Assert.Equal("203.0.113.10", Get<InputField>("Input_IP").text);
            Assert.Equal("21854", Get<InputField>("Input_Port").text);
            Assert.False(Shown("Canvas/LoginPanel/SetPanel"));

            // The empty user name is typed as a quoted empty string; login is then refused with a
            // one-button tip that has to be confirmed before the next step.
            runner.Execute("type Canvas/LoginPanel/Input_UserName \"\"");
            runner.Execute("click Canvas/LoginPanel/Btn_Login");
            Assert.True(Shown("Canvas/TipPanel_OneBtn1"));
            Assert.Equal("账号未输入", Get<Text>("Canvas/TipPanel_OneBtn1/Text_Content").text);
            runner.Execute("click Canvas/TipPanel_OneBtn1/Btn_Confirm");
            Assert.False(Shown("Canvas/TipPanel_OneBtn1"));

            runner.Execute("click Canvas/LoginPanel/Btn_Set");
            Assert.True(Shown("Canvas/LoginPanel/SetPanel"));
            runner.Execute("type Input_IP \"\"");
            runner.Execute("click Button_SetConfirm");
            Assert.True(Shown("Canvas/Tip_Text_Auto1"));
            Assert.Equal("请输入IP地址", Get<Text>("Canvas/Tip_Text_Auto1/Text").text);
            Assert.True(Shown("Canvas/LoginPanel/SetPanel"));

            runner.Execute("type Input_PassWord abc");
            // Three typed characters show as three asterisks, so the mask keeps the length of the
            // password.
            Assert.Equal("***", Get<Text>("Canvas/LoginPanel/Input_PassWord/Text").text);
            runner.Execute("toggle Btn_Show on");
            Assert.Equal("abc", Get<Text>("Canvas/LoginPanel/Input_PassWord/Text").text);
            runner.Execute("toggle Btn_Show off");
            Assert.Equal("***", Get<Text>("Canvas/LoginPanel/Input_PassWord/Text").text);
        }

        [Fact]
        public void DestroyingAPanelRemovesItsObject()
        {
            runner.Open("PanelApp");
            BasePanel login = Get<BasePanel>("Canvas/LoginPanel");
            UIFramework.UIManager.Instance.DestoryUI(login);
            runner.Frames(1);
            Assert.Null(Find("Canvas/LoginPanel"));
        }
    }
}
