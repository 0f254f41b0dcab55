/*
 * Keeps the player's champion appearance, the appearances of opponents in combat, and the prefab
 * and color tables those appearances index into. A server response carrying user avatar data
 * replaces ChampionData and broadcasts UPDATED_DATA_CHAMPION, which popups and visuals listen for.
 * SaveAvatar and SetName change the local data first and then start a coroutine to send it.
 * Opponent champions are stored per combat UID through SetOpponentAvatar and read back with
 * GetChampion. GenerateRandomName builds a two-word name from two static word tables.
 */
using DorvaDex.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// holds the player's champion avatar data and the champions of opponents in combat
/// </summary>
public class ChampionManager : AbstractManager
{
    #region Members

    /// <summary>
    /// Supplies the Prefab that the customization popup instantiates to show the champion.
    /// </summary>
    public CharacterArtDefinition ChampionArtDef;

    /// <summary>
    /// Indexed by ServiceChampionData.HeadAsset, so HeadAsset 0 selects the first prefab. The
    /// popup's arrows wrap within Count, and random picks stay below it.
    /// </summary>
    public List<GameObject> HeadPrefabs;

    public List<GameObject> HairPrefabs;

    public List<GameObject> BodyPrefabs;

    public List<GameObject> WeaponPrefabs;

    /// <summary>
    /// Indexed by EyeColor. ChampionVisual writes the chosen entry to the head material's
    /// _color_eyes property, and the popup paints its eye swatch with it.
    /// </summary>
    public List<Color> EyeColors;

    public List<Color> HairColors;

    public List<Color> SkinColors;

    /// <summary>
    /// The popup uses this list's Count to wrap and randomize WeaponColor, which it displays as a
    /// number rather than a swatch.
    /// </summary>
    public List<Color> WeaponColors;

    /// <summary>
    /// The player's own appearance. An avatar response assigns a new deserialized object here
    /// rather than updating the existing one.
    /// </summary>
    public ServiceChampionData ChampionData;

    /// <summary>
    /// Opponent appearances keyed by combat UID. A later SetOpponentAvatar with the same UID
    /// replaces the earlier entry.
    /// </summary>
    public Dictionary<int, ServiceChampionData> CombatChampions = new Dictionary<int, ServiceChampionData>();
    #endregion

    #region Init

    public ChampionManager() : base() { }

    /// <summary>
    /// Called when the manager is first created to add it to the GameController
    /// </summary>
    public override void PreInit()
    {
    }

    /// <summary>
    /// Called on Start()
    /// </summary>
    public override void Startup()
    {
        // Marks the manager started; no other setup is done here.
        _status = TManagerStatus.STATUS_STARTED;
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.STATUS_SHUTDOWN;
    }

    #endregion

    #region Save and Load

    /// <summary>
    /// This will be called whenever an API request returns a response, to allow it to be
    /// parsed by any Managers that deal with those requests.
    /// </summary>
    /// <param name="json">The data returned by the API</param>
    public override void OnAPIResponse(JSONObject json)
    {
        base.OnAPIResponse(json);

        if (json.HasField("user_avatar_data"))
        {
            // The avatar field is read as raw JSON text and deserialized with Newtonsoft.Json,
            // using the JsonProperty names on ServiceChampionData to map keys. Listeners are
            // notified only after the new object is in place.
            ChampionData = Newtonsoft.Json.JsonConvert.DeserializeObject<ServiceChampionData>(json.GetField("user_avatar_data").baseString);
            Messenger.Broadcast("UPDATED_DATA_CHAMPION");
        }
    }

    #endregion

    public ServiceChampionData GetChampion(int combatUID)
    {
        // Returns null for an unknown UID instead of throwing. ChampionVisual turns that null into
        // a default appearance with every index at 0.
        if (CombatChampions == null || !CombatChampions.ContainsKey(combatUID))
        {
            return null;
        }

        return CombatChampions[combatUID];
    }

    public void SaveAvatar(ServiceChampionData championData)
    {
        // Stores the given object itself, then sends it. The popup passes the same object it has
        // been editing.
        ChampionData = championData;

        StartCoroutine(ServerAPI.SetAvatarData(ChampionData));
    }

    public void SetName(string name)
    {
        // ChampionData must be set before this is called. The name is updated locally before the
        // server call starts.
        ChampionData.Name = name;

        StartCoroutine(ServerAPI.SetAvatarName(name));
    }

    public void SetOpponentAvatar(int combatUID, ServiceChampionData enemyChampion)
    {
        CombatChampions[combatUID] = enemyChampion;
    }

    public static string GenerateRandomName()
    {
        // Random.Range with int arguments excludes the upper bound, so indices run from 0 to
        // Length - 1. The result is one adjective and one noun, each passed through ToTitleCase
        // and joined by a single space.
        return string.Format("{0} {1}", adj[UnityEngine.Random.Range(0, adj.Length)].ToTitleCase(), noun[UnityEngine.Random.Range(0, noun.Length)].ToTitleCase());
    }

    /// <summary>
    /// Word table for the first half of a random name. Entries can be added or removed freely,
    /// since the picker reads Length at call time.
    /// </summary>
    private static string[] adj = {"Accomplished",
          "Achiever",
          "Active",
          "Adaptable",
          "Adept",
          "Adventurous",
          "Agreeable",
          "Ambitious",
          "Amiable",
          "Amused",
          "Analytical",
          "Articulate",
          "Artistic",
          "Assertive",
          "Attentive",
          "Balanced",
          "Big-Hearted",
          "Brave",
          "Broad-Minded",
          "Calm",
          "Candid",
          "Changeable",
          "Charming",
          "Cheerful",
          "Collaborative",
          "Comfortable",
          "Commited",
          "Communicative",
          "Compassionate",
          "Competitive",
          "Confident",
          "Conscientious",
          "Consistent",
          "Constructive",
          "Controversial",
          "Cooperative",
          "Courageous",
          "Creative",
          "Curious",
          "Customer-Oriented",
          "Delightful",
          "Dependable",
          "Determined",
          "Diplomatic",
          "Direct",
          "Down-to-Earth",
          "Dynamic",
          "Eager",
          "Easy-Going",
          "Ecclectic",
          "Elated",
          "Emotional",
          "Empathetic",
          "Enchanting",
          "Encouraging",
          "Energetic",
          "Engaged",
          "Enterprising",
          "Enthusiastic",
          "Entrepreneurial",
          "Excited",
          "Exuberant",
          "Facilitator",
          "Fair",
          "Faithful",
          "Fantastic",
          "Fast",
          "Fine",
          "Flexible",
          "Focused",
          "Forgiving",
          "Friendly",
          "Fun",
          "Funny",
          "Generous",
          "Gentle",
          "Genuine",
          "Glorious",
          "Good",
          "Hard-Working",
          "Helpful",
          "Honest",
          "Imaginative",
          "Incredible",
          "Independent",
          "Individual",
          "Industrious",
          "Initiator",
          "Innovative",
          "Insightful",
          "Intellectual",
          "Intelligent",
          "Intense",
          "Intuitive",
          "Inventive",
          "Knowledgeable",
          "Leader",
          "Lighthearted",
          "Logical",
          "Loyal",
          "Mature",
          "Mediatorv",
          "Methodical",
          "Meticulous",
          "Modest",
          "Motivated",
          "Objectivev",
          "Observant",
          "Open",
          "Open-Minded",
          "Optimistic",
          "Organised",
          "Original",
          "Outgoing",
          "Participatory",
          "Particular",
          "Passionate",
          "Patient",
          "Perceptive",
          "Persistent",
          "Personable",
          "Persuasive",
          "Playful",
          "Political",
          "Positive",
          "Powerful",
          "Practical",
          "Precise",
          "Proactive",
          "Productive",
          "Professional",
          "Quick",
          "Realistic",
          "Rebellious",
          "Reflective",
          "Reliable",
          "Resourceful",
          "Respectful",
          "Responsible",
          "Responsive",
          "Sensible",
          "Sensitive",
          "Silly",
          "Sincere",
          "Skilled",
          "Sociable",
          "Solid",
          "Sophisticated",
          "Spontaneous",
          "Strong",
          "Strong-Willed",
          "Successful",
          "Talented",
          "Tenacious",
          "Thoughtful",
          "Thoughtful",
          "Tolerant",
          "Traditional",
          "Trustworthy",
          "Unconventional",
          "Unique",
          "Unselfish",
          "Upbeat",
          "Vibrant",
          "Visionary",
          "Warm",
          "Wise",
          "Witty"};


    /// <summary>
    /// Word table for the second half of a random name, read the same way as adj.
    /// </summary>
    private static string[] noun = {"Rooster",
      "Spider",
      "Moth",
      "Bug",
      "Ant",
      "Moth",
      "Bat",
      "Vulture",
      "Owl",
      "Peacock",
      "Toad",
      "Turtle",
      "Worm",
      "Earthworm",
      "Toad",
      "Porcupine",
      "Skunk",
      "Armadillo",
      "Rat",
      "Squirrel",
      "Hedgehog",
      "Chipmunk",
      "Gerbil",
      "Hamster",
      "Opossum",
      "Mouse",
      "Mole",
      "Anteater",
      "Platypus",
      "Otter",
      "Calf",
      "Cow",
      "Oxen",
      "Cattle",
      "Sheep",
      "Lamb",
      "Ram",
      "Goat",
      "Pig",
      "Hog",
      "Sow",
      "Fox",
      "Vixen",
      "Lemur",
      "Raccoon",
      "Weasel",
      "Monkey",
      "Ape",
      "Chimpanzee",
      "Orangutan",
      "Baboon",
      "Horse",
      "Pony",
      "Pinto",
      "Mare",
      "Filly",
      "Bronco",
      "Colt",
      "Stallion",
      "Donkey",
      "Zebra",
      "Mule",
      "Camel",
      "Dromedary",
      "Gazelle",
      "Tom",
      "Bird",
      "Goose",
      "Duck",
      "Drake",
      "Gander",
      "Turkey",
      "Gobbler",
      "Songbird",
      "Lark",
      "Nightingale",
      "Wren",
      "Eagle",
      "Hawk",
      "Osprey",
      "Puppy",
      "Kitten",
      "Chick",
      "Rooster",
      "Hen",
      "Crow",
      "Raven",
      "Cat",
      "Calico",
      "Tabby",
      "Dog",
      "Mutt",
      "Wolf",
      "Cub",
      "Tiger",
      "Lion",
      "Elephant",
      "Cheetah",
      "Puma",
      "Boar",
      "Jackal",
      "Jaguar",
      "Ocelot",
      "Rhinoceros",
      "Alpaca",
      "Antelope",
      "Elk",
      "Deer",
      "Doe",
      "Fawn",
      "Stag",
      "Kangaroo",
      "Joey",
      "Koala",
      "Sloth",
      "Emu",
      "Wallaby",
      "Wombat",
      "Bear",
      "Hyena",
      "Panda",
      "Alligator",
      "Crocodile",
      "Snakes",
      "Giraffe",
      "Pinworms",
      "Wasp",
      "Honeybee",
      "Hornet",
      "Fish",
      "Whale",
      "Shark",
      "Dolphin",
      "Grouper",
      "Kingfish",
      "Seal"};
}
