/*
 * Acts as the game's single shared catalogue of content assigned in the inspector: wrestlers, game
 * modes, stages, items, titles, particle prefabs, audio clips and animator controllers. Most
 * lookups scan a list for a matching ID field. Particles are instead fetched by list position, and
 * audio clips by asset name. Game modes can also be split into new lists of offline or online
 * modes, sorted by ID.
 */
using System.Collections.Generic;
using UnityEngine;
public class Database : Singleton<Database>
{
    public List<Wrestler> wrestlers;
    public List<GameMode> gameModes;
    public List<Stage> stages;
    public List<Item> items;
    public List<Title> titles;
    public List<GameObject> particles;
    public List<AudioClip> soundEffects;
    public List<AudioClip> backgroundPieces;
    public LocalizedObject localizedObject;
    public RuntimeAnimatorController firstController;
    public RuntimeAnimatorController secondController;
    /// <summary>
    /// Empty overrides of the Singleton base hooks, so the database runs no setup or teardown of
    /// its own.
    /// </summary>
    protected override void UponAwake() { }
    protected override void UponDestroy() { }
    /// <summary>
    /// Matches on the ID field, not the list position, and returns the first match or null. Any id
    /// at or above the list count returns null before the search, so with four wrestlers a request
    /// for ID 5 returns null even if one of them carries ID 5. The same guard and scan are used for
    /// items, titles, stages and game modes.
    /// </summary>
    public Wrestler GetWrestler(int id)
    {
        if(wrestlers == null || id >= wrestlers.Count)
        {
            return null;
        }
        for(int i = 0; i < wrestlers.Count; i++)
        {
            if(wrestlers[i].ID == id)
            {
                return wrestlers[i];
            }
        }
        return null;
    }
    public Item GetItem(int id)
    {
        if(items == null || id >= items.Count)
        {
            return null;
        }
        for(int i = 0; i < items.Count; i++)
        {
            if(items[i].ID == id)
            {
                return items[i];
            }
        }
        return null;
    }
    public Title GetTitle(int id)
    {
        if(titles == null || id >= titles.Count)
        {
            return null;
        }
        for(int i = 0; i < titles.Count; i++)
        {
            if(titles[i].ID == id)
            {
                return titles[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Unlike the other lookups this one uses the list position directly, so the particle's place
    /// in the list acts as its id.
    /// </summary>
    public GameObject GetParticle(int id)
    {
        if(particles == null || id >= particles.Count)
        {
            return null;
        }
        return particles[id];
    }
    public Stage GetStage(int id)
    {
        if(stages == null || id >= stages.Count)
        {
            return null;
        }
        for(int i = 0; i < stages.Count; i++)
        {
            if(stages[i].ID == id)
            {
                return stages[i];
            }
        }
        return null;
    }
    public GameMode GetGameMode(int id)
    {
        if(gameModes == null || id >= gameModes.Count)
        {
            return null;
        }
        for(int i = 0; i < gameModes.Count; i++)
        {
            if(gameModes[i].ID == id)
            {
                return gameModes[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Returns null rather than an empty list when no game modes are assigned. Otherwise it builds
    /// a new list of the entries whose runtime type is OfflineMode, sorted ascending by ID, so
    /// modes with IDs 3 and 1 come back as 1, 3.
    /// </summary>
    public List<GameMode> GetOfflineGameModes()
    {
        List<GameMode> offlineModes = new List<GameMode>();
        if(gameModes == null || gameModes.Count == 0)
        {
            return null;
        }
        for(int i = 0; i < gameModes.Count;i++)
        {
            if(gameModes[i] as OfflineMode != null)
            {
                offlineModes.Add(gameModes[i]);
            }
        }
        offlineModes.Sort((GameMode x, GameMode y) => { return x.ID.CompareTo(y.ID); });
        return offlineModes;
    }
    /// <summary>
    /// Same as the offline version, but keeps only OnlineMode entries.
    /// </summary>
    public List<GameMode> GetOnlineGameModes()
    {
        List<GameMode> onlineModes = new List<GameMode>();
        if(gameModes == null || gameModes.Count == 0)
        {
            return null;
        }
        for(int i = 0; i < gameModes.Count;i++)
        {
            if(gameModes[i] as OnlineMode != null)
            {
                onlineModes.Add(gameModes[i]);
            }
        }
        onlineModes.Sort((GameMode x, GameMode y) => { return x.ID.CompareTo(y.ID); });
        return onlineModes;
    }
    /// <summary>
    /// Matches the clip's asset name exactly and case-sensitively, and returns the first match or
    /// null.
    /// </summary>
    public AudioClip GetSoundEffect(string soundName)
    {
        if(soundEffects == null || soundEffects.Count == 0)
        {
            return null;
        }
        for(int i = 0; i < soundEffects.Count;i++)
        {
            if(soundEffects[i].name == soundName)
            {
                return soundEffects[i];
            }
        }
        return null;
    }
    public AudioClip GetBackgroundPiece(string pieceName)
    {
        if(backgroundPieces == null || backgroundPieces.Count == 0)
        {
            return null;
        }
        for(int i = 0; i < backgroundPieces.Count;i++)
        {
            if(backgroundPieces[i].name == pieceName)
            {
                return backgroundPieces[i];
            }
        }
        return null;
    }
}
