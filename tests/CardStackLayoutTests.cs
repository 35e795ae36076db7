/*
 * Builds a stack of a face-down AS, 2S and 3S at (200, 300) and sets its card offsets with
 * updateCardSize. It then checks the position and tilt that nthPosition gives for each card under
 * each layout style, comparing to three decimals.
 */
using UnityEngine;
using Xunit;

public class CardStackLayoutTests
{
	static void at(CardStack stack, int index, float x, float y, float angle = 0f)
	{
		Vector3 pos, rot;
		Assert.True(stack.nthPosition(index, out pos, out rot));
		Assert.Equal(x, pos.x, 3);
		Assert.Equal(y, pos.y, 3);
		Assert.Equal(angle, rot.z, 3);
	}

	[Fact]
	public void EachStyleLaysOutItsCards()
	{
		EngineHost.Reset();
		CardStack stack = Cards.stack("-AS 2S 3S");
		stack.transform.position = new Vector3(200f, 300f, 0f);
		stack.hasGaps = true;
		stack.gameObject.SetActive(true);
		// offsets: face-up 30 / face-down 10 across, face-up 60 / face-down 15 down
		stack.updateCardSize(new Vector2(100f, 150f));

		stack.style = CardStack.StackStyle.Flat;
		at(stack, 0, 200f, 300f);
		at(stack, 2, 200f, 300f);

		stack.style = CardStack.StackStyle.Horizontal;
		at(stack, 0, 200f, 300f);
		// Each card moves on by the offset of the card below it: +10 after the face-down AS, then
		// +30 after the face-up 2S.
		at(stack, 1, 210f, 300f);
		at(stack, 2, 240f, 300f);

		stack.maxVisibleCards = 2;
		at(stack, 0, 200f, 300f);
		at(stack, 1, 200f, 300f);
		// Only the top two cards spread out, so card 1 stays on the base and card 2 is 30 along
		// from it.
		at(stack, 2, 230f, 300f);
		stack.maxVisibleCards = 0;

		stack.addGap(1);
		// A gap before card 1 adds 15 to that card and to every card after it.
		at(stack, 1, 225f, 300f);
		at(stack, 2, 255f, 300f);
		stack.clearGaps();

		stack.style = CardStack.StackStyle.Vertical;
		// Vertical runs down in y: 300-15 = 285, then 285-60 = 225. Reversed, it runs up:
		// 300+15+60 = 375.
		at(stack, 1, 200f, 285f);
		at(stack, 2, 200f, 225f);
		stack.stackReverse = true;
		at(stack, 2, 200f, 375f);
		stack.stackReverse = false;

		stack.style = CardStack.StackStyle.Fan;
		stack.stackAngle = 10f;
		// Fan centers the cards on the base, 30 apart, and tilts them from +10 down to -10
		// degrees.
		at(stack, 0, 170f, 300f, 10f);
		at(stack, 1, 200f, 300f, 0f);
		at(stack, 2, 230f, 300f, -10f);

		// no such card: the stack's base, and false
		Vector3 pos, rot;
		Assert.False(stack.nthPosition(3, out pos, out rot));
		Assert.Equal(new Vector3(200f, 300f, 0f), pos);
	}
}
