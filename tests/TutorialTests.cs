/*
 * Tests for the hands-on tutorial: StartTutorial signs in, loads the scene and finds its loader,
 * and the tests then drag, click and continue while asserting the loader's step index. One test
 * walks every step to the main menu; the other checks that moves the current step does not ask for
 * are refused.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	HandsOnTutorialLoader tutorial;
	/// <summary>
	/// Side 1 is the learner; Side 2 is the tutor.
	/// </summary>
	Player me;

	void StartTutorial()
	{
		SignIn(Account());
		Application.LoadLevel("Tutorial Hands-On");
		EngineHost.RunFrames(3);
		tutorial = Find<HandsOnTutorialLoader>();
		me = Scenes.Side(1);
	}

	/// <summary>
	/// First throws if the named card is not in the hand.
	/// </summary>
	PlayerCard Card(string name) { return Scenes.Hand(me).First(c => c.name == name); }

	[Fact]
	public void TheTutorialWalksItsStepsToTheMenu()
	{
		StartTutorial();
		Assert.Equal(GameMode.TUTORIAL, GameManager.PLAY_MODE);
		Assert.Equal("Tutor", Scenes.Side(2).userName);
		Assert.Equal("Drag the Fire Imp onto the first lane.", tutorial.messageLabel.text);

		Scenes.Drag(Card("00000001-Card-fire_imp"), Scenes.Lanes()[0]);
		Assert.Equal(1, tutorial.index);
		// The wait before OnContinue gives the step time to finish before advancing.
		Frames(1f);
		tutorial.OnContinue();
		Assert.Equal(2, tutorial.index);
		// Advancing to step 2 puts the tutor's own fire_imp in the second lane.
		Assert.Equal("fire_imp", Scenes.Lanes()[1].GetChannelCards(Scenes.Side(2), true).Single().GetCardDefinition().GetID());

		EngineHost.RunFrame();
		Scenes.Drag(Card("00000004-Card-water_sprite"), Scenes.Lanes()[0]);
		EngineHost.RunFrame();
		Assert.Equal(3, tutorial.index);
		Assert.True(me.redrawButton.enabled);
		// After one redraw the button is disabled.
		me.HandleCardRedraw(me.redrawButton.gameObject);
		EngineHost.RunFrame();
		Assert.False(me.redrawButton.enabled);

		Scenes.Hand(me)[0].gameObject.SendMessage("OnDoubleClick");
		Assert.Equal(5, tutorial.index);
		// Exactly one click-to-dismiss object must exist at this step.
		Object.FindObjectsOfType<DestroyObjectOnClick>().Single().gameObject.SendMessage("OnClick");
		Assert.Equal("Well done! You are ready for real battles.", tutorial.messageLabel.text);
		tutorial.OnContinue();
		EngineHost.RunFrame();

		Assert.Equal("MainMenu", EngineHost.ActiveScene);
		// Finishing stores the completion flag as 1 and leaves tutorial mode.
		Assert.Equal(1, PlayerPrefs.GetInt(GameManager.PREFKEY_TUT_COMPLETED));
		Assert.NotEqual(GameMode.TUTORIAL, GameManager.PLAY_MODE);
	}

	[Fact]
	public void AMoveTheStepDoesNotAllowIsRefused()
	{
		StartTutorial();
		PlayerCard other = Card("00000004-Card-water_sprite");

		// These moves are wrong for step 0: a different card, the wrong lane, and a double click.
		// Each must leave the index, lanes and five-card hand unchanged.
		Scenes.Drag(other, Scenes.Lanes()[0]);
		Scenes.Drag(Card("00000001-Card-fire_imp"), Scenes.Lanes()[2]);
		other.gameObject.SendMessage("OnDoubleClick");

		Assert.Equal(0, tutorial.index);
		Assert.Empty(Scenes.Lanes().SelectMany(l => l.GetChannelCards(me, true)));
		Assert.Equal(5, Scenes.Hand(me).Count);

		Scenes.Drag(Card("00000001-Card-fire_imp"), Scenes.Lanes()[0]);
		Frames(1f);
		tutorial.OnContinue();
		Frames(1f);
		// Step 2 wants the water sprite in the first lane, so the second lane stays empty.
		Scenes.Drag(other, Scenes.Lanes()[1]);

		Assert.Equal(2, tutorial.index);
		Assert.Empty(Scenes.Lanes()[1].GetChannelCards(me, true));
	}
}
