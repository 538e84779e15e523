/*
 * Registers the game's twelve models and a storage utility with the QFramework architecture, so
 * controllers can fetch them through GetModel and GetUtility.
 */
using QFramework;
using UnityEngine;

public class GameArchitecture : Architecture<GameArchitecture>
{
    protected override void Init()
    {
        this.RegisterModel(new GameModel());
        this.RegisterModel(new ItemModel());
        this.RegisterModel(new CustomerModel());
        this.RegisterModel(new EmployeeModel());
        this.RegisterModel(new FishingModel());
        this.RegisterModel(new ThemeModel());
        this.RegisterModel(new FruitModel());
        this.RegisterModel(new SheepMatchModel());
        this.RegisterModel(new ScrewPuzzleModel());
        this.RegisterModel(new PokeModel());
        this.RegisterModel(new SteamAchievementModel());
        this.RegisterModel(new TaskModel());
        // Registered under IStorage, so lookups must ask for the interface, not GameDataStorage.
        this.RegisterUtility<IStorage>(new GameDataStorage());
    }
}
