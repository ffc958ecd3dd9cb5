/*
 * Declares the contract for an analytics backend: an initialization check, Init, sending one event
 * as name, key and value strings, and sending a batch through an Ev value. Alongside it are enums
 * for event-record results, game engine kinds, log verbosity, menu screens and user gender.
 */
namespace AnalyticsPack
{
    public interface IAnalytics
    {
        bool IsInited();
        void Init();
        void InvokeEvent(string name, string key, string val);
        void InvokeEvents(Ev e);
    }

    public enum EventRecordStatus
    {
        Failed,
        Recorded,
        UniqueCountExceeded,
        ParamsCountExceeded,
        LogCountExceeded,
        LoggingDelayed
    }

    public enum GameEngine
    {
        NA,
        FIGHTINGS,
        ANIMAL,
        ANGRY_ANIMAL,
        RACING,
        OFFROAD,
        COOKING,
        SURVIVAL,
        ESCAPE,
        HELLO_N,
        TRAIN,
        DRIVER,
        NIGHTS,
        GTA,
    }

    public enum LogLevel
    {
        None,
        CriticalOnly,
        Debug,
        All
    }

    public enum Menu
    {
        /// <summary>
        /// Values start at 1, so a default Menu value of 0 matches no named member.
        /// </summary>
        MainMenu = 1,
        PauseWindow = 2,
        WinWindow = 3,
        LoseWindow = 4,
        ShopWindow = 5,
        GameWindow = 6,
        NoMoneyWindow = 7,
        SettingsWindow = 8,
        Levels = 9,
    }

    public enum UserGender
    {
        None,
        Male, 
        Female,
    };
}
