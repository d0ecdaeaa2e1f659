/*
 * Builds a display name from three word lists, using one entry from each, picked by index. The
 * lists are filled once by the static constructor, and GetName is the only method that reads them.
 * GetName writes the first entry, then a space, then the second entry, then the third entry in
 * lower case. Nothing here picks the indexes; the caller chooses them and must keep each one
 * inside the matching list's range.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A static class has no instances, so every caller shares the same three lists held in the public
/// static fields below.
/// </summary>
public static class PVPNames
{
    /// <summary>
    /// Holds the leading title, such as "The Melting" or "Sir". It may contain spaces and goes into
    /// the name unchanged, followed by one space. Entries are not unique: "General", "Paladin",
    /// "Pirate" and "Crusader" each appear twice. Two different indexes can therefore give the same
    /// text, so an index names a position in the list, not a distinct word.
    /// </summary>
    public static List<string> NameList1;
    /// <summary>
    /// Holds the middle word. It is joined straight onto the third word with no space between them.
    /// Entries ending in a hyphen, such as "Were-" or "Spider-", turn the pair into one hyphenated
    /// word, for example "Were-" with "Wolf" gives "Were-wolf". Some words repeat here too, for
    /// example "Sweet", "Grumpy" and "Light".
    /// </summary>
    public static List<string> NameList2;
    /// <summary>
    /// Holds the closing word, which GetName lowercases, so the casing written here never reaches
    /// the output. Entries that start with a hyphen act as suffixes: "Magic" with "-Tron" gives
    /// "Magic-tron". "Sword" appears three times, so several indexes produce the same ending.
    /// </summary>
    public static List<string> NameList3;
    
    /// <summary>
    /// The C# runtime runs a static constructor once, before the first access to any static member
    /// of the class, so GetName never sees unfilled lists. The fields are public and not readonly,
    /// however. Any code may replace or change a list afterwards, and GetName reads whatever list
    /// the field holds at the time of the call.
    /// </summary>
    static PVPNames()
    {
        // A name is fully set by its three positions. Inserting or removing an entry in the middle
        // of a list shifts every later index by one, so any index triple a caller keeps would then
        // produce a different name, or go out of range at the end. Appending new entries at the
        // end leaves all existing indexes pointing at the same words.
        NameList1 = new List<string>() {"The Melting", "The Incredible",
                        "The Flexible", "The Forgiving", "The Strong", "The Thick", "The Heavy",
                        "The Dark", "The Bloody", "The Sharp", "The Bladed", "The Thoughtful",
                        "The Brilliant", "The Spinning", "The Charging", "The Suffocating",
                        "The Specuatular", "The Amazing", "The Stunning", "The Unbelivable",
                        "The Undeniable", "The Unlikely", "The Understated", "The Rushing",
                        "The Deadly", "The Brutal", "The Stinky", "The Gnarly", "The Thin",
                        "The Swift", "The Quick", "The Lithe", "The Supernatural", "The Wicked",
                        "The Evil", "The Noble", "The Spooky", "The Smelly", "The Mellow",
                        "The Smooth", "The Slick", "The Dread", "The Dastardly", "The Twisted",
                        "The Unforeseen", "The Invisible", "The Unseen", "The Inhuman",
                        "The Impolite", "The Tender", "The Vicious", "The Pitiless", "The Vile",
                        "The Wretched", "The Foul", "The Baffling", "The Mystifying",
                        "The Enigmatic", "The Mysterious", "The Vexing", "The Troubled",
                        "The Disturbing", "The Lonely", "The Lone", "The Beautiful", "The Wise",
                        "The Astute", "The Crafty", "The Nimble", "The Clever", "The Bold",
                        "The Brave", "The Hated", "The Amoral", "The Great", "The Powerful",
                        "The Feared", "The Fearless", "The Timid", "The Stalwart", "The Stoic",
                        "The Green", "The Black", "The White", "The Red", "The Blue", "The Golden",
                        "The Platinum", "The Silver", "The Ghostly", "The Ghastly", "The Undead",
                        "The Undying", "The Unholy", "The Cynical", "The Tasty", "The Delicious",
                        "The Classy", "The Filthy", "The Nasty", "The Dirty", "The Glorious",
                        "The Magnificent", "The Sneaky", "The Snarky", "The Sarcastic",
                        "The Allergic", "The Conniving", "The Two-Faced", "The Cunning",
                        "The Annoying", "The Rapid", "The Cuddly", "The Moist", "The Soft",
                        "The Creamy", "The Exotic", "The Talkative", "The Enormous", "The Rigid",
                        "The Illegal", "The Legal", "The Seductive", "The Fancy", "The Clean",
                        "The Kind", "The Hopeful", "The Delightful", "The Radical", "The Epic",
                        "The Awesome", "The Impressive", "The Frantic", "The Dim-Witted",
                        "The Long", "The Smart", "The Lazy", "The Sleepy", "The Hungry",
                        "The Experienced", "The Elevated", "The High", "The Young", "The Old",
                        "The Ancient", "The Eldritch", "The Holy", "The Angelic", "The Demonic",
                        "The Perfect", "The Righteous", "The Techno-", "The Brooding", "The Beastly",
                        "The Raging", "The Cursed", "The Blessed", "The Bleeding", "The Living",
                        "The Psychic", "The Muscular", "The Hefty", "The Terrifying", "The Scary",
                        "The Doomed", "The Enlightened", "The Wet", "The Soaked", "The Dry",
                        "The Bright", "The Lovely", "The Uncontained", "The Cruel", "The Repulsive",
                        "The Worthy", "The Worthwhile", "The Sleazy", "The Vulgar", "The Friendly",
                        "The Agreeable", "The Huge", "The Dishonest", "The Honest", "The Scholarly",
                        "The Grim", "The Feral", "The Rotten", "The Mighty", "The Wonderful",
                        "The Marvelous", "The Only", "The Famous", "King", "Queen", "Prince",
                        "Princess", "Duke", "Duchess", "Count", "Countess", "Master",
                        "Mistress", "Knight", "Sir", "Baron", "Baroness", "Lord", "Lady", "Viceroy",
                        "Archduke", "GrandDuke", "Pope", "Abbot", "Brother", "Sister", "Mother",
                        "President", "Chancellor", "Barrister", "Bailiff", "Czar", "Dean",
                        "Colonel", "General", "Commodore", "Corporal", "Sergeant", "Finger",
                        "Brigadier", "Captain", "Commander", "General", "Director", "Lieutenant",
                        "Major", "Private", "Constable", "Agent", "Principal", "Nurse", "Coach",
                        "Scout", "Elder", "Caesar", "Legate", "Archon", "The Playful", "Consul",
                        "The Bizarre", "Doge", "Duce", "Imperator", "Hand", "Pharaoh", "Khan",
                        "Caliph", "The Curious", "Sultan", "Chieftain", "Don", "Baron von",
                        "Pendragon", "Alpha", "Anarch", "Darth", "Victor", "Khal",
                        "The Mystical", "Commissioner", "Comptroller", "Courtier", "The Sultry",
                        "The Questionable", "Forester", "Headman", "Intendant", "The Basic",
                        "Ranger", "Sheik", "Sheriff", "Treasurer", "Warden", "Journeyman", "Adept",
                        "Bard", "Paladin", "Mage", "Wizard", "Necro", "Pyromancer", "Paladin",
                        "Crusader", "Squire", "Armsman", "Axeman", "Rogue", "Ninja", "Pirate",
                        "Conqueror", "Shogun", "Samurai", "Steward", "Beastmaster", "Swashbuckler",
                        "Dark Knight", "Warlord", "Hero", "Illusionist", "Druid", "Shaman", "Thief",
                        "Gambler", "Shadow", "Witch", "Caster", "Sniper", "Assassin", "Hexblade",
                        "Spellblade", "RuneKnight", "Dancer", "Engineer", "Alchemist", "Psychic",
                        "Gunslinger", "Doctor", "Professor", "Mr.", "Mrs.", "Ms.", "Dowager",
                        "Haberdasher", "Chef", "Cook", "Labotomist", "Surgeon", "Cooper", "Dentist",
                        "Swineherd", "Highwayman", "Ferrier", "Cartographer", "Lumberjack",
                        "Sous Chef", "Puppeteer", "Archeologist", "Palm Reader", "Super Star",
                        "Pariah", "Primadonna", "Martyr", "Undead", "Undying", "Sheperd", "Pirate",
                        "Illusionist", "Baker", "Butcher", "Undertaker", "Mortician", "Special Agent",
                        "Plumber", "Firefighter", "Soldier", "Gladiator", "Miner", "Minor",
                        "Vampire Hunter", "Hunter", "Bounty Hunter", "Tracker", "Stalker", "Murderer",
                        "Adventurerer", "Crazy", "Insane", "Weird", "Deathface", "Nekkid",
                        "Bomb Sniffer", "Hugger", "DJ", "Deathbringer", "Dragonslayer", "Battlemage",
                        "Lich", "Circus Master", "Underworld King", "Werewolf", "Spider", "Medusa",
                        "Dracula", "Giant", "Double Agent", "Spy", "Grave Robber", "Marauder",
                        "Diva", "Boss", "Underlord", "Elite", "Archer", "Spartan", "Judge",
                        "Juggernaut", "Crusader", "Junior"};

        // Name2 must lie between 0 and NameList2.Count - 1. This word keeps its capital letter, so
        // the capital in the middle of a name comes from here. For example, "Taco" joined with
        // "Fist" gives "Tacofist", with no space and no second capital.
        NameList2 = new List<string>() {"Magic", "Taco", "Sweet", "Sour", "Acidic", "Bitter", "Salty",
                        "Tasty", "Bland", "Rotten", "Luscious", "Spicy", "Wet", "Dry", "Round", "Square",
                        "Oval", "Blobby", "Gloopy", "Zig", "Crook", "Winding", "Warp", "Happy", "Sad", "Fear",
                        "Fright", "Zanny", "Grumpy", "Cheerful", "Quick", "Blissful", "Crazy", "Peppy", "Perky",
                        "Thrilling", "Miserable", "Pain", "Sorrow", "Glass", "Wood", "Cloth", "Stone", "Leather",
                        "Chain", "Metal", "Gold", "Silver", "Cotton", "Plastic", "Ceramic", "Steel", "Best", "Good",
                        "Bad", "Better", "Worst", "Awful", "Pretty", "Ugly", "Clean", "Dirty", "Wasteful", "Evil",
                        "Angelic", "Rare", "Poor", "Rich", "Lovely", "Amazing", "Pointless", "Loathe", "Rolling",
                        "Slaying", "Putrid", "Sweet", "Burned", "Smelly", "Reeking", "Noxious", "Pungent", "Musty",
                        "Screaming", "Loud", "Silent", "Thunder", "Faint", "Muffled", "Hushed", "Whisper", "Hot",
                        "Cold", "Freezing", "Icy", "Frigid", "Frosty", "Frozen", "Nippy", "Chilly", "Sizzling",
                        "Burning", "Fever", "Steam", "Moldy", "Over", "Under", "Early", "Late", "Red", "Blue",
                        "Green", "Yellow", "Brown", "Poison", "Stun", "Heal", "Potion", "Light", "Reflection",
                        "Shock", "Freeze", "Blind", "Blood", "Critical", "Spell", "Obssessive", "Glamour",
                        "Inivisible", "Silent", "Sick", "Jealous", "Black", "Dread", "Doom", "Death", "Dark",
                        "Dire", "Fire", "Water", "Ice", "Light", "Darkness", "Wind", "Lightning", "Thunder",
                        "Earth", "Stone", "Were-", "Furry", "Fluffy", "Little", "Tiny", "Golden", "Gassy", "Salty",
                        "Tangy", "Bright", "Radiant", "Cute", "Dainty", "Homely", "Soft", "Shiny", "Keen", "Pink",
                        "Dying", "Brutal", "Mean", "Crushing", "Killing", "Flexing", "Thinking", "Farting",
                        "Dodging", "Scarred", "Humming", "Shaking", "Angry", "Cheating", "Fighting", "Flying",
                        "Gamer", "Torch", "Wand", "Staff", "Enchanted", "Grumpy", "Panting", "Jumping", "Diamond",
                        "Platinum", "Armored", "Brutal", "Brilliant", "Burrito", "Sushi", "Hamburger", "Pizza", "Pasta",
                        "Bacon", "Milkshake", "Naughty", "Chasm", "Cave", "Castle", "Fort", "Mansion", "Capital",
                        "Hockey", "Oak", "Smoke", "Dust", "Shadow", "Echo", "Undersized", "Garlic", "Lame",
                        "Dino-", "Knuckle", "Vampire", "Onyx", "Lava", "Pearl", "Blood", "Gore", "High", "Dire",
                        "Hungry", "Vile", "Under", "Yacking", "Over", "Gold", "Silver", "Mithril", "Ultra", "Sock",
                        "Party", "Dance", "Adventure", "Love", "Slappy", "Danger", "Flipping", "Slippery", "Moist",
                        "Sneaky", "Blonde", "Brunette", "Ginger", "Forest", "Mountain", "River", "Lake", "Ocean",
                        "Desert", "Tundra", "Jungle", "Tropical", "Field", "Hill", "Flicking", "Lore", "Swamp",
                        "Wiggling", "Laughing", "Hidden", "Crouching", "Itchy", "Scratching", "Musical", "Talented",
                        "Nervous", "Venom", "Spider-", "Smashing", "Hulking", "Thrash", "Musty", "Friendly",
                        "Screaming", "Writhing", "Fish", "Thirsty", "Wooden", "Stale", "Fake", "Rat", "Goblin",
                        "Lizard", "Wolf", "Orc", "Skeleton", "Minotaur", "Ghoul", "Ghast", "Hateful", "Vampire",
                        "Lich", "Zombie", "Furious", "Troll", "Wraith", "Drake", "Dragon", "Elf", "Chimera",
                        "Cyclops", "Giant", "Gryphon", "Harpy", "Titan", "Awkward", "Boar", "Revenant", "Kobold",
                        "Python", "Naga", "Hag", "Gremlin", "Angel", "Elemental", "Fay", "Gnome", "Gorgon",
                        "Hippogriff", "Nightmare", "Nymph", "Sprite", "Witch", "Bandit", "Pirate", "Wyrm",
                        "Brownie", "Fairy", "Banshee", "Hydra", "Siren", "Demon", "Hero", "Villain", "Mummy",
                        "Grasping", "Gasping", "Clawed", "Fanged", "Satisfied", "Sarcastic", "Nerd", "Geek",
                        "Stupid", "Dumb", "Brave", "Disco", "Night", "Day", "Twilight", "Dawn", "Cheese",
                        "Code", "Meat", "Flappy", "Pork", "Psychic", "Aardvark", "Duck", "Money", "Monkey",
                        "Platypus", "Dirk", "Wobbly", "Jiggly", "Heaving", "Thrust", "Poke", "Puffy",
                        "Pole", "Grinding", "Dancing", "Snot", "Booger", "Time"};


        // Name3 must lie between 0 and NameList3.Count - 1. The entries are lowercased when used,
        // so "-Bot", "-Droid" and "-tastic" all come out in lower case after the middle word, for
        // example "Gamer" with "-Bot" gives "Gamer-bot".
        NameList3 = new List<string>() {"Sparkle", "Bottom", "Fist", "Sword", "Claw", "Shield",
                        "Fang", "Tree", "Heart", "Wing", "Trumpet", "Bone", "Mace", "Dagger",
                        "Lance", "Fire", "Ice", "Doom", "Blood", "Spire", "Bag", "Palms", "Eye",
                        "Skull", "Wolf", "Cat", "Dog", "-asaurus", "Knight", "Moon", "Sun",
                        "Warrior", "Mage", "Dude", "Kitty", "Trigger", "Shield", "Hawk", "Talon",
                        "Eagle", "Falcon", "Gryffon", "Soul", "Hat", "Card", "Father", "Mother",
                        "Giver", "Taker", "Eater", "Swallower", "Stealer", "Thief", "-Monger",
                        "Handle", "Fish", "Taco", "Burrito", "Prime", "-Tron", "Doctor", "Master",
                        "Caster", "Hunter", "Tracker", "Wrangler", "Raider", "Rapper", "Punter",
                        "Kicker", "Rocker", "Thrasher", "Destroyer", "Rager", "Flame", "Inferno",
                        "Tornado", "Chest", "Tsunami", "Disaster", "Buff", "Rat", "Goblin",
                        "Lizard", "Wolf", "Orc", "Skeleton", "Minotaur", "Spider", "Ghoul", "Ghast",
                        "Spectre", "Ghost", "Lich", "Vampire", "Mummy", "Hound", "Zombie", "Troll",
                        "Wraith", "Golem", "Shadow", "Dragon", "Drake", "Wyvern", "Elf", "Centaur",
                        "Chimera", "Cyclops", "Griffen", "Harpy", "Hydra", "Kraken", "Shepherd",
                        "Manticore", "Pegasus", "Sphinx", "Ninja", "Pirate", "Witch", "Pixie",
                        "Nightmare", "Hag", "Gremlin", "Gnome", "Naga", "Python", "Banshee", "Maid",
                        "-tologist", "Egg", "Cheese", "Bacon", "Milk", "Pie", "Cake", "Sushi",
                        "Muffin", "Cherry", "Bean", "Pork", "Chicken", "Cow", "Meat", "Sugar", "Melon",
                        "Corn", "Head", "Arm ", "Foot", "Pants", "Face", "Sword", "Axe", "Wand",
                        "Claymore", "Katana", "Staff", "Bow", "Mace", "Whip", "Hammer", "Pick",
                        "Missle", "Sword", "Lance", "Catcher", "Flinger", "Hook", "Dagger", "Lord",
                        "Master", "Thief", "Hunter", "Typhoon", "Skull", "Hawk", "Ring", "Shield",
                        "Blade", "Wolf", "Tiger", "Cougar", "Falcon", "Bear", "Dragon", "Drake",
                        "Beast", "Mountain", "Hound", "Claw", "Bird", "Thunder", "Paw", "Tooth",
                        "Fang", "Wing", "Scar", "Yacht", "Yak", "Llama", "Turkey", "Kitten", "Sloth",
                        "Monkey", "Liver", "Lungs", "Heart", "Mouth", "Tooth", "Toes", "Neck", "Hair",
                        "Socks", "Spork", "Time", "Hope", "-Droid", "-Bot", "Pit", "Crag", "Mound",
                        "Hill", "Tomb", "Ridge", "Plot", "Tomb", "Grotto", "Chamber", "Cage", "Valley",
                        "Crag", "Stalker", "Hunter", "Mage", "Wrestler", "Seer", "Chanter", "Cutter",
                        "Knight", "Smith", "Man", "Sniper", "Woman", "Summoner", "Defender", "Thug",
                        "Cobbler", "Shifter", "Champ", "God", "Goddess", "Master", "Charger",
                        "Fighter", "Watch", "Force", "Snoop", "Fly", "Sack", "Forge", "Rider", "Bag",
                        "Walker", "Strider", "Ogre", "Tale", "Destroyer", "Seeker", "Boost", "Flanker",
                        "Monkey", "Beef", "Creeper", "Flaps", "Flap", "Ball", "Cube", "-tastic",
                        "Bags", "Dirk", "Slap", "Britches", "Pole", "Dancer", "Toot", "Song"};
    }

    /// <summary>
    /// The three arguments are list positions, not words or random seeds; the result depends only
    /// on them and on the lists' current contents. There is no bounds check. A negative index, or
    /// one at or past a list's Count, makes the List indexer throw ArgumentOutOfRangeException
    /// instead of returning a fallback name.
    /// </summary>
    public static string GetName(int Name1, int Name2, int Name3)
    {
        // Worked example: GetName(0, 1, 2) reads "The Melting", "Taco" and "Fist", and returns
        // "The Melting Tacofist". ToLower() with no argument follows the current culture's casing
        // rules.
        return NameList1[Name1] + " " + NameList2[Name2] + NameList3[Name3].ToLower();
    }
}
