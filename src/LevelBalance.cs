using System;

/// <summary>
/// Serializable so Unity can edit and store it in inspector lists.
/// </summary>
[Serializable]
public class LevelBalance
{
    /// <summary>
    /// Номер уровня
    /// </summary>
    public int index;

    public float speed;
    
    public int time;

    /// <summary>
    /// Количество очков, получаемых за уровень
    /// </summary>
    public int score;
    
    /// <summary>
    /// Возвращает текстовое представление объекта
    /// </summary>
    public override string ToString()
    {
        // Rich-text color tags, readable in the Unity console.
        const string TEXT_FMT = "<color=green>Level</color> index:<color=yellow>{0}</color> speed:<color=yellow>{1}</color> time:<color=yellow>{2}</color> score:<color=yellow>{3}</color>";
        return string.Format(TEXT_FMT, this.index, this.speed, this.time, this.score);
    }
}
