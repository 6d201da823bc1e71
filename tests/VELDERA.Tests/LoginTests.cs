/*
 * Drives the PanelApp login panel through the base class's Login, WaitShown, Shown and Get
 * helpers. It checks that an administrator reaches SelectPanel with the right role, that
 * remembered values fill a fresh start, and that a wrong password and a dead port each show their
 * own tip. EngineLoop.Reset followed by a second Open stands for the next start, which must read
 * the remembered values back.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace VELDERA.Tests
{
    public class LoginTests : ServerPlayer
    {
        [Fact]
        public void AdministratorLogsInAndRememberedValuesFillTheNextStart()
        {
            runner.Open("PanelApp");
            Login("admin", "admin123");
            Assert.True(WaitShown("Canvas/SelectPanel"));
            Assert.False(Shown("Canvas/LoginPanel"));
            Assert.False(Shown("Canvas/LoadingPanel1_Circle"));
            Assert.Equal(RoleType.Administrators, GameManagerRebuild.Instance.roleType);

            EngineLoop.Reset();
            runner.Open("PanelApp");
            Assert.Equal("admin", Get<InputField>("Input_UserName").text);
            // The port field is refilled with the HTTPS port used for the successful login.
            Assert.Equal(httpsPort.ToString(), Get<InputField>("Input_Port").text);
        }

        [Fact]
        public void RememberKeepsTheNameButNotThePassword()
        {
            runner.Open("PanelApp");
            Login("user", "user123");
            Assert.True(WaitShown("Canvas/SelectPanel"));
            Assert.True(PlayerPrefs.HasKey("userName"));
            // Only the user name is stored in PlayerPrefs; no "password" key may exist.
            Assert.False(PlayerPrefs.HasKey("password"));

            EngineLoop.Reset();
            runner.Open("PanelApp");
            Assert.Equal("user", Get<InputField>("Input_UserName").text);
            Assert.NotEqual("user123", Get<InputField>("Input_PassWord").text);
        }

        [Fact]
        public void WrongPasswordAndDeadPortShowTheirTips()
        {
            runner.Open("PanelApp");
            Login("admin", "wrong");
            Assert.True(WaitShown("Canvas/TipPanel_OneBtn1"));
            Assert.Equal("登陆失败  检查账号,密码,ip,端口是否输入正确", Get<Text>("Canvas/TipPanel_OneBtn1/Text_Content").text);
            Assert.False(Shown("Canvas/LoadingPanel1_Circle"));
            // The tip must be dismissed before the second login attempt.
            runner.Execute("click Canvas/TipPanel_OneBtn1/Btn_Confirm");

            // FreePort supplies a port the test treats as having nothing listening, which must end
            // in the timeout tip with the login panel still shown.
            int deadPort = FreePort();
            Login("admin", "admin123", deadPort);
            Assert.True(WaitShown("Canvas/TipPanel_OneBtn1"));
            Assert.Equal("请求超时,检查网络", Get<Text>("Canvas/TipPanel_OneBtn1/Text_Content").text);
            Assert.False(Shown("Canvas/LoadingPanel1_Circle"));
            Assert.True(Shown("Canvas/LoginPanel"));
        }
    }
}
