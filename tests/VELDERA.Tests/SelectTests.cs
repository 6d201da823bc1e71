/*
 * Logs in through ServerPlayer's EnterSelect and drives the select panel, whose market, activity
 * and map dropdowns are filled from the server. Pressing Btn_Login takes a user to the photo panel
 * or to a one-button tip for each failure, and takes an administrator to the arrangement or map
 * creation panel. The cache manager's ids and layout file show which map was entered.
 * TipAfterEnter is the shared step for failures: it presses enter, waits for the tip, reads it and
 * confirms it. Further tests cover the user panel and the return button, both of which lead back
 * to login.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace VELDERA.Tests
{
    public class SelectTests : ServerPlayer
    {
        string TipAfterEnter()
        {
            runner.Execute("click Canvas/SelectPanel/Btn_Login");
            Assert.True(WaitShown("Canvas/TipPanel_OneBtn1"));
            string tip = Get<Text>("Canvas/TipPanel_OneBtn1/Text_Content").text;
            // Confirming the tip before returning leaves the select panel ready, so calls can
            // follow one another.
            runner.Execute("click Canvas/TipPanel_OneBtn1/Btn_Confirm");
            return tip;
        }

        [Fact]
        public void DropdownsFillAndFollowTheMarket()
        {
            EnterSelect("user", "user123");
            Assert.Equal(2, Get<Dropdown>("Dropdown_Market").options.Count);
            Assert.Equal("Hall A", Get<Dropdown>("Dropdown_Map").captionText.text);
            // Choosing the second market refills the activity and map lists and the location text
            // from that market.
            runner.Execute("select Dropdown_Market 1");
            Assert.Equal("Garden Walk", Get<Dropdown>("Dropdown_Activity").options[0].text);
            Assert.Equal(new[] { "Garden", "Pond" }, Get<Dropdown>("Dropdown_Map").options.ConvertAll(o => o.text));
            Assert.Equal("Plain Park", Get<Text>("Text_Location").text);
            // Choosing the second activity refills only the map list.
            runner.Execute("select Dropdown_Activity 1");
            Assert.Equal(new[] { "Lantern Hall", "Square" }, Get<Dropdown>("Dropdown_Map").options.ConvertAll(o => o.text));
            runner.Execute("click Canvas/SelectPanel/Btn_Login");
            Assert.True(WaitShown("Canvas/PhotoPanel"));
            // The stored ids are those of the second activity and second map of the second market
            // chosen above.
            Assert.Equal("20213620000103", CacheManager.Instance.activityId);
            Assert.Equal("20213620000205", CacheManager.Instance.mapId);
        }

        [Fact]
        public void UserEntersTheActivityWithItsSavedLayout()
        {
            EnterSelect("user", "user123");
            runner.Execute("click Canvas/SelectPanel/Btn_Login");
            Assert.True(WaitShown("Canvas/PhotoPanel"));
            Assert.Equal("20213620000201", CacheManager.Instance.mapId);
            Assert.Equal("20213620000101", CacheManager.Instance.activityId);
            // The layout is written to studioFileStoragePath, and its JSON holds a list property.
            Assert.Contains("\"list\"", File.ReadAllText(CacheManager.Instance.studioFileStoragePath));
        }

        [Fact]
        public void UserSeesEachFailureCode()
        {
            EnterSelect("user", "user123");
            // Each map choice meets a different server case, so the tips appear in turn; the last
            // choice is entered twice, and the second attempt fails for a different reason, as the
            // comment below notes.
            runner.Execute("select Dropdown_Map 1");
            Assert.Equal("编排文件下载地址为空,检查是否开启或保存!", TipAfterEnter());
            runner.Execute("select Dropdown_Market 1");
            runner.Execute("select Dropdown_Map 1");
            Assert.Equal("编排文件为空,无法加载模型!!", TipAfterEnter());
            runner.Execute("select Dropdown_Map 0");
            Assert.Equal("下载编排文件失败!!", TipAfterEnter());
            // The failed download cleared the session cookie, so the server now refuses the config request.
            Assert.Equal("获取算法地址失败!检查网络环境", TipAfterEnter());
            Assert.True(Shown("Canvas/SelectPanel"));
        }

        [Fact]
        public void AdministratorGoesToArrangementOrToTheSavedLayout()
        {
            EnterSelect("admin", "admin123");
            // The second map takes the administrator to ArrangePanel, and the first map to
            // CreateMapScenePanel.
            runner.Execute("select Dropdown_Map 1");
            runner.Execute("click Canvas/SelectPanel/Btn_Login");
            Assert.True(WaitShown("Canvas/ArrangePanel"));
            PanelManagerPop();
            runner.Execute("select Dropdown_Map 0");
            runner.Execute("click Canvas/SelectPanel/Btn_Login");
            Assert.True(WaitShown("Canvas/CreateMapScenePanel"));
        }

        void PanelManagerPop()
        {
            // The pop is checked after one frame, when the select panel must be shown again.
            UIFramework.PanelManager.Instance.Pop();
            runner.Frames(1);
            Assert.True(Shown("Canvas/SelectPanel"));
        }

        [Fact]
        public void UserPanelShowsAboutAndExitsToLogin()
        {
            EnterSelect("user", "user123");
            runner.Execute("click Btn_User");
            Assert.True(Shown("Canvas/UserPanel"));
            runner.Execute("click Btn_About");
            Assert.True(Shown("Canvas/UserPanel/Description"));
            runner.Execute("click Description");
            Assert.False(Shown("Canvas/UserPanel/Description"));
            runner.Execute("click Canvas/UserPanel/Btn_Exit");
            // Exit asks through the TipPanel_TwoBtn2 tip, whose confirm goes back to login.
            runner.Execute("click Canvas/TipPanel_TwoBtn2/Btn_Confirm");
            Assert.True(Shown("Canvas/LoginPanel"));
            Assert.False(Shown("Canvas/SelectPanel"));
        }

        [Fact]
        public void ReturnAsksThenGoesBackToLogin()
        {
            EnterSelect("user", "user123");
            runner.Execute("click Canvas/SelectPanel/Btn_Return");
            // Cancelling the return tip keeps the select panel, while confirming goes back to
            // login.
            runner.Execute("click Canvas/TipPanel_TwoBtn1/Btn_Cancle");
            Assert.True(Shown("Canvas/SelectPanel"));
            runner.Execute("click Canvas/SelectPanel/Btn_Return");
            runner.Execute("click Canvas/TipPanel_TwoBtn1/Btn_Confirm");
            Assert.True(Shown("Canvas/LoginPanel"));
            Assert.False(Shown("Canvas/SelectPanel"));
        }
    }
}
