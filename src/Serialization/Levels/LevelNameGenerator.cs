/*
 * Builds random display names for levels by pairing one adjective with one noun, e.g. "Happy
 * Apple". Both words are drawn from fixed arrays with Unity's global random generator, so the
 * result follows whatever seed Random.InitState last set.
 */
using UnityEngine;

namespace Serialization.Levels
{
    public class LevelNameGenerator
    {
        /// <summary>
        /// Several words appear more than once, so they are proportionally more likely to be drawn;
        /// entries can be added or removed freely because the pick uses nouns.Length.
        /// </summary>
        private static string[] nouns = {
            "Apple", "Balloon", "Cat", "Dog", "Elephant", "Flower", "Garden", "House", "Island", "Jacket",
            "Kite", "Lemon", "Mountain", "Notebook", "Ocean", "Pencil", "Quilt", "Rainbow", "Star", "Tree",
            "Umbrella", "Violin", "Whale", "Xylophone", "Yarn", "Zebra", "Book", "Car", "Desk", "Egg",
            "Fish", "Globe", "Hat", "Ice", "Juice", "Key", "Lamp", "Moon", "Nest", "Orange",
            "Piano", "Quilt", "River", "Sun", "Train", "Vase", "Window", "Yard", "Zoo", "Basket",
            "Chair", "Door", "Engine", "Feather", "Gift", "Horse", "Insect", "Jar", "King", "Leaf",
            "Mirror", "Necklace", "Owl", "Picture", "Quilt", "Road", "Shoe", "Table", "Van", "Wall",
            "Year", "Bell", "Clock", "Drum", "Envelope", "Fan", "Guitar", "Hill", "Ink", "Jelly",
            "Kite", "Ladder", "Map", "Necklace", "Octopus", "Pen", "Quilt", "Ring", "Spoon", "Tent",
            "Vase", "Watch", "Axe", "Bread", "Candle", "Dice", "Engine", "Frog", "Gate", "Hammer",
            "Igloo", "Jug", "Ladder", "Mask", "Net", "Onion", "Pail", "Quilt", "Rope", "Sock",
            "Towel", "Vase", "Wheel", "Yarn", "Zipper", "Anchor", "Bridge", "Cloud", "Doll", "Envelope",
            "Flag", "Gate", "Helmet", "Iron", "Jug", "Kite", "Lantern", "Magnet", "Nest", "Oil",
            "Pillow", "Quilt", "Ring", "Scarf", "Tent", "Vase", "Water", "Yacht", "Zucchini", "Ant",
            "Bread", "Cup", "Drum", "Eggplant", "Fork", "Grapes", "Honey", "Iceberg", "Jam", "Knife"
        };

        /// <summary>
        /// The same rules apply as for nouns; repeated adjectives also carry extra weight.
        /// </summary>
        private static string[] adjectives = {
            "Happy", "Sad", "Angry", "Brave", "Calm", "Eager", "Fancy", "Gentle", "Jolly", "Kind",
            "Lively", "Nice", "Proud", "Silly", "Witty", "Zealous", "Bright", "Dark", "Quiet", "Loud",
            "Smooth", "Rough", "Soft", "Hard", "Warm", "Cold", "Young", "Old", "Fast", "Slow",
            "Strong", "Weak", "Tall", "Short", "Big", "Small", "New", "Old", "Rich", "Clean",
            "Dirty", "Sweet", "Bitter", "Fresh", "Stale", "Dry", "Wet", "Shiny", "Dull", "Thin",
            "Thick", "Light", "Heavy", "Cheap", "Expensive", "Early", "Late", "Easy", "Difficult", "Safe",
            "Dangerous", "Healthy", "Sick", "Famous", "Unknown", "Friendly", "Hostile", "Polite", "Rude", "Lucky",
            "Unlucky", "Beautiful", "Ugly", "Handsome", "Plain", "Graceful", "Clumsy", "Creative", "Boring", "Funny",
            "Serious", "Curious", "Indifferent", "Honest", "Loyal", "Disloyal", "Patient", "Impatient", "Generous", "Stingy",
            "Optimistic", "Pessimistic", "Confident", "Shy", "Adventurous", "Cautious", "Energetic", "Lazy", "Organized", "Messy",
            "Thoughtful", "Thoughtless", "Ambitious", "Content", "Determined", "Hesitant", "Flexible", "Rigid", "Intelligent", "Ignorant",
            "Humble", "Arrogant", "Cheerful", "Gloomy", "Helpful", "Unhelpful", "Reliable", "Unreliable"
        };

        public static string GenerateLevelName()
        {
            // The int overload of Random.Range excludes its upper bound, so the index stays within
            // 0..Length-1 and the last entry can still be chosen.
            string noun = nouns[Random.Range(0, nouns.Length)];
            string adjective = adjectives[Random.Range(0, adjectives.Length)];
            // Adjective first, joined by one space; names can repeat across calls.
            return $"{adjective} {noun}";
        }
    }
}
