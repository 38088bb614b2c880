/*
 * A data asset that ties a PlayerMetric to a Steam stat ID. Between Activate and Deactivate, every
 * progress change of the metric is forwarded to SteamService.SetStatProgress, which only ever
 * raises the stat.
 */
using ResourceAssets;
using UnityEngine;

[CreateAssetMenu(fileName = "TrackedMetric", menuName = "CG/Metrics/TrackedMetric")]
public class TrackedMetric : ScriptableObject, ISelfReferencingResourceAsset
{
    [SerializeField]
    GUIDUnion assetGuid;
    public string SteamID;
    [SerializeReference]
    public PlayerMetric Metric;

    public GUIDUnion ContainerGuid { get => assetGuid; set => assetGuid = value; }

    public void Activate(int progress)
    {
        Metric.MetricProgressChanged += OnMetricProgressChange;
        // A progress of -1 marks a failed fetch. The handler is then removed at once, and the
        // metric keeps its previous progress.
        if (progress == -1)
        {
            Debug.LogWarning("[PlayfabClient] Failed to fetch: " + name);
            Deactivate();
            return;
        }
        this.Metric.Progress = progress;
    }

    /// <summary>
    /// Stops forwarding and returns the metric's progress at that moment.
    /// </summary>
    public int Deactivate()
    {
        Metric.MetricProgressChanged -= OnMetricProgressChange;
        return this.Metric.Progress;
    }

    public void OnMetricProgressChange(PlayerMetric metric, int progress)
    {
        SteamService.Instance.SetStatProgress(SteamID, progress);
    }

    public void Clean() => Metric.Progress = 0;
}
