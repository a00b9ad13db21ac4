using System.Collections.Generic;
using Ixtevik.DTV_X.ViewModel;
using Xunit;

/// <summary>
/// The browser windows' view models (002): the page each loads, with the WebSocket server's port.
/// </summary>
public class BrowserWindowTests
{
    [Fact]
    public void TheManageWindowLoadsTheListPageOfItsModeWithTheServersPort()
    {
        var vm = new ManageWindowViewModel(51234);
        var changed = new List<string>();
        vm.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
        Assert.EndsWith("/ComponentContentList.html?port=51234", vm.LoadUrl);
        Assert.StartsWith("file://", vm.LoadUrl);

        vm.WindowMode = ManageWindowMode.ReservationList;

        Assert.EndsWith("/ComponentReservationIndex.html?port=51234", vm.LoadUrl);
        Assert.Equal("予約一覧", vm.WindowTitle);
        Assert.Equal(new[] { "LoadUrl", "WindowTitle" }, changed);
    }

    [Fact]
    public void APopupPageWithArgumentsTakesThePortAsOneMoreArgument()
    {
        var vm = new PopupWindowViewModel(51234);
        Assert.EndsWith("/PopupContentSearchCondition.html?port=51234", vm.LoadUrl);

        vm.PopupType = PopupWindowType.TimerReservation;

        Assert.EndsWith("/EPG.html?type={0}?id={1}?yoyaku=1?channelServiceId={2}?channelName=&port=51234", vm.LoadUrl);
    }
}
