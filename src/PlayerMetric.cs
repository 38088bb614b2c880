using System;

/// <summary>
/// A player's progress on one metric; a change of Progress raises MetricProgressChanged.
/// </summary>
[Serializable]
public class PlayerMetric
{
    int _progress;

    public event Action<PlayerMetric, int> MetricProgressChanged;

    public int Progress
    {
        get => _progress;
        set
        {
            if (_progress == value) return;
            _progress = value;
            MetricProgressChanged?.Invoke(this, value);
        }
    }
}
