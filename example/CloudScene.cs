// The scene's cloud part: the project's cloud id, as its settings give it, and the cloud
// authentication component, whose Start initialises the services.
using SYSALIN.Cloud.Authenticate;
using Unity.Services.Core;
using UnityEngine;

static partial class Program
{
    static void BuildCloud()
    {
        UnityServices.ProjectId = "example-project";
        new GameObject("Cloud Authentication").AddComponent<CloudAuthenticate>();
    }
}
