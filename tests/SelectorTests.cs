/*
 * Plays one new-game session of looking around, and checks the selector's prompt text, icon and
 * colour, and how it handles presses. A press takes one droppable: holding the button while the
 * view moves to another droppable takes nothing more until it is released and pressed again.
 */
using UnityEngine;
using Xunit;

namespace SiegeSong.Tests
{
    public class SelectorTests : SceneTest
    {
        [Fact]
        public void ShowsTheTargetInRangeAndTakesADroppableOncePerPress()
        {
            Scene.Loader.RunNewGameSetup();
            Selector selector = Scene.Selector;
            // Straight ahead is the apple, shown in white with its own icon.
            Scene.Look(0, 0);
            Scene.Wait(1);
            Assert.Equal("Take Apple", selector.TightSelectorText.text);
            Assert.Equal("Apple", selector.TightSelectorIcon.sprite.name);
            Assert.Equal(Color.white, selector.TightSelectorText.color);

            Scene.Look(0, 270);
            selector.InteractInputNewState = true;
            Scene.Wait(1);
            // On the forge the prompt turns red, and a press on it removes no world object.
            Assert.Equal("Use Forge", selector.TightSelectorText.text);
            Assert.Equal(Color.red, selector.TightSelectorText.color);
            Assert.Equal(4, Scene.Instances.WorldObjectInstances.Count);
            selector.InteractInputNewState = false;

            // The wall, moved 3 away, is beyond the selector's range.
            Scene.Instances.WorldObjectInstances[3].transform.position = new Vector3(107f, 62.3f, 289.3f);
            Scene.Look(0, 180);
            Scene.Wait(1);
            // With nothing in range, the text is empty and the default icon is shown.
            Assert.Equal("", selector.TightSelectorText.text);
            Assert.Equal("Default", selector.TightSelectorIcon.sprite.name);

            // Held over the apple, then over the red apple: one take.
            Scene.Look(0, 0);
            selector.InteractInputNewState = true;
            Scene.Wait(1);
            Scene.Look(0, 90);
            Scene.Wait(1);
            InventoryManager inventory = selector.Inventory;
            // The one take adds item 5 with quantity 1 and removes CAAAAA.
            Assert.Equal(new[] { 3, 5 }, inventory.ItemIDs);
            Assert.Equal(new[] { 1, 1 }, inventory.ItemQuantities);
            Assert.Equal(new[] { "DAAAAA", "EAAAAA", "FAAAAA" }, Scene.Instances.WorldObjectInstanceIDs);

            // Released where the apple was, over nothing; the next press takes the red apple.
            Scene.Look(0, 0);
            selector.InteractInputNewState = false;
            Scene.Wait(1);
            Scene.Look(0, 90);
            selector.InteractInputNewState = true;
            Scene.Wait(1);
            // The new press takes the red apple, which stacks onto item 5 as quantity 2. It is
            // removed from both the list and the container.
            Assert.Equal(new[] { 1, 2 }, inventory.ItemQuantities);
            Assert.Equal(2, Scene.Instances.WorldObjectInstances.Count);
            Assert.Equal(2, Scene.Instances.WorldObjectInstanceContainer.transform.childCount);
        }
    }
}
