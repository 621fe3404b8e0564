/*
 * Checks that RoomViewModel's display texts follow its state properties, and that each setter
 * raises change notifications for the texts built from it.
 */
using System.Collections.Generic;
using WarBet;
using Xunit;

public class RoomViewModelTests
{
    [Fact]
    public void CardTextsFollowTheTableState()
    {
        var room = new RoomViewModel();
        Assert.Equal("대기", room.PickText);
        Assert.Equal("-", room.DanText);
        Assert.Equal("0승/0패", room.WL);
        Assert.Equal("", room.CountdownText);

        room.CanBet = "open";
        Assert.Equal("배팅가능", room.PickText);
        room.BetSide = "Banker";
        Assert.Equal("배팅가능", room.PickText);
        // PickText keeps the open-table text after BetSide is set and changes only once RealBet is
        // set, then shows the amount with a thousands separator.
        room.RealBet = 15000;
        Assert.Equal("Banker\n15,000", room.PickText);

        room.WinCount = 3;
        room.LoseCount = 1;
        Assert.Equal("3승/1패", room.WL);
        Assert.Equal("2마틴", room.DanText);
        room.NowDan = 2;
        Assert.Equal("3단계/1마틴", room.DanText);

        room.Countdown = 12;
        Assert.Equal("12초", room.CountdownText);
    }

    [Fact]
    public void SettersNotifyTheTextsThatReadThem()
    {
        var room = new RoomViewModel();
        var raised = new List<string>();
        room.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

        room.LoseCount = 1;
        // The list is compared in order, so the order of the setter's notifications is part of
        // what is checked.
        Assert.Equal(new[] { "LoseCount", "WL", "DanText" }, raised);

        raised.Clear();
        room.CanBet = "open";
        Assert.Equal(new[] { "CanBet", "PickText", "BadgeColor" }, raised);
    }
}
