/*
 * Tests cloud sign-in and cloud profile storage by running the engine's player loop one frame at a
 * time. The constructor resets the services, sets a project id and clears the static authenticated
 * flag, so every test starts signed out. A test that needs a failure changes the project id or
 * scripts a rejection or a failing call before it creates the component or reads. StartedAuth
 * creates a CloudAuthenticate component and runs one frame before the test calls into it. Async
 * calls are pumped through RunUntil, and profile round trips are compared as JSON of the
 * projection built by Comparable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ResourceAssets;
using SYSALIN.Cloud;
using SYSALIN.Cloud.Authenticate;
using SYSALIN.Profile;
using Unity.Services.Authentication;
using Unity.Services.CloudCode;
using Unity.Services.Core;
using UnityEngine;
using Xunit;

public class CloudTests : EngineTest
{
    public CloudTests()
    {
        UnityServices.Reset();
        UnityServices.ProjectId = "test-project";
        // The flag is static, so it has to be cleared here or a sign-in from an earlier test would
        // carry into the next one.
        CloudAuthenticate.isAuthenticated = false;
    }

    /// <summary>
    /// Pumps frames instead of blocking, because the awaited work only moves forward while the
    /// player loop runs; after 60 frames it stops and returns even if the task is still pending.
    /// </summary>
    static void RunUntil(Task task)
    {
        for (int i = 0; i < 60 && !task.IsCompleted; i++) PlayerLoop.RunFrame();
    }

    static T RunUntil<T>(Task<T> task)
    {
        // The cast selects the non-generic overload above instead of calling this method again. If
        // the task is still unfinished after the cap, reading Result below waits on it, and a
        // faulted task throws when Result is read.
        RunUntil((Task)task);
        return task.Result;
    }

    static CloudAuthenticate StartedAuth()
    {
        var auth = new GameObject("Cloud").AddComponent<CloudAuthenticate>();
        // One frame gives the new component its first lifecycle pass before any sign-in call is
        // made.
        RunFrames(1);
        return auth;
    }

    static GUIDUnion NewGuid() => new GUIDUnion(Guid.NewGuid());

    [Fact]
    public void StartInitialisesTheServicesSoSignInAndVoiceSucceed()
    {
        StartedAuth().SignInToCloud();
        // Two frames let both sign-in and the voice login finish. The assertion compares the whole
        // log, so any extra log line, or the two lines in the other order, fails the test.
        RunFrames(2);

        Assert.Equal(new[] { "Signing in anonymously...", "Vivox Connection Successfull" }, Logs);
    }

    [Fact]
    public void AFailedInitialisationIsLoggedAndSignInAndVoiceThenFail()
    {
        // A null project id makes initialisation fail. The expected log has the project-id message
        // at index 0, an AuthenticationException at index 2 and the voice failure at index 3;
        // index 1 is not checked.
        UnityServices.ProjectId = null;
        StartedAuth().SignInToCloud();
        RunFrames(2);

        Assert.Equal("No cloud project id is set for this project.", Logs[0]);
        Assert.Contains("AuthenticationException", Logs[2]);
        Assert.Equal("Vivox VoiceChat Login Fail", Logs[3]);
    }

    [Fact]
    public void AnAcceptedSteamTicketAuthenticatesOnceBeforeTheLoginResumes()
    {
        var auth = StartedAuth();
        int raised = 0;
        Action onAuthenticated = () => raised++;
        CloudAuthenticate.OnAuthenticated += onAuthenticated;
        // Reads the flag right after the await resumes, which shows that authentication is already
        // set when the caller continues.
        async Task<bool> LogIn()
        {
            await auth.StartTryWithSteamLogIn("ticket");
            return CloudAuthenticate.IsAuthenticated;
        }

        var resumedAuthenticated = RunUntil(LogIn());
        // The event is static, so the handler is removed before the asserts and cannot outlive
        // this test.
        CloudAuthenticate.OnAuthenticated -= onAuthenticated;

        Assert.True(resumedAuthenticated);
        Assert.True(RunUntil(auth.logInTask.Task));
        // Exactly one raise: a second OnAuthenticated for the same login would fail the test.
        Assert.Equal(1, raised);
    }

    [Fact]
    public void AComponentRecreatedAfterAReloadSignsInWithSteam()
    {
        var first = StartedAuth();
        RunUntil(first.StartTryWithSteamLogIn("ticket"));
        // Destroying the first component after its login acts as the reload; the second component
        // must then complete its own Steam login.
        UnityEngine.Object.Destroy(first.gameObject);
        var login = StartedAuth().StartTryWithSteamLogIn("ticket");
        RunUntil(login);
        // This is false both when the login faulted and when it was still pending after 60 frames.
        Assert.True(login.IsCompletedSuccessfully);
    }

    [Theory]
    [InlineData(RequestErrorCode.ServiceUnavailable, 5)]
    [InlineData(RequestErrorCode.ExchangeFailed, 0)]
    public void ARejectedTicketResolvesFalseAtOnceOrAfterFiveTriesForTheWaitingCodes(RequestErrorCode code, int attemptsLeft)
    {
        // The rejection is scripted before the component exists, so the first exchange for this
        // ticket already fails.
        AuthenticationService.Instance.RejectTicket("ticket", code);
        var auth = StartedAuth();

        RunUntil(auth.StartTryWithSteamLogIn("ticket"));

        Assert.False(RunUntil(auth.logInTask.Task));
        Assert.False(CloudAuthenticate.IsAuthenticated);
        // ServiceUnavailable is expected to leave the counter at 5 and write the code name to the
        // log; ExchangeFailed resolves false with the counter at 0 and no such log line.
        Assert.Equal(attemptsLeft, auth.signInAttempts);
        Assert.Equal(attemptsLeft == 5, Logs.Contains(code.ToString()));
    }

    [Fact]
    public void AnExpiredSessionOrASignOutClearsTheFlag()
    {
        var auth = StartedAuth();
        RunUntil(auth.StartTryWithSteamLogIn("ticket"));
        int cleared = 0;
        Action onNotAuthenticated = () => cleared++;
        CloudAuthenticate.OnNotAuthenticated += onNotAuthenticated;

        AuthenticationService.Instance.ExpireSession();
        // ExpireSession alone must clear the flag. The flag is then set back to true so that
        // SignOut has something to clear, which gives the two counted OnNotAuthenticated raises.
        Assert.False(CloudAuthenticate.IsAuthenticated);
        CloudAuthenticate.IsAuthenticated = true;
        AuthenticationService.Instance.SignOut();
        CloudAuthenticate.OnNotAuthenticated -= onNotAuthenticated;

        Assert.False(CloudAuthenticate.IsAuthenticated);
        Assert.Equal(2, cleared);
        Assert.Contains("Session expired", Logs);
    }

    /// <summary>
    /// Projects a profile onto the parts that must survive a round trip, for comparison as JSON.
    /// Only the first two perk slots are taken, because a read-back profile holds five slots
    /// (asserted below). Perk levels are keyed by the guid's UUID rather than by the GUIDUnion
    /// itself.
    /// </summary>
    static object Comparable(PlayerProfile p) => new
    {
        p.Loadout,
        p.ShipLoadouts,
        Unlocks = p.Perks.UnlockedPerks.Items,
        Slots = p.Perks.PerkLoadouts.Take(2).Select(l => l.PerkLevels.ToDictionary(e => e.Key.UUID, e => e.Value)),
        p.Perks.ActiveLoadout,
        p.Achievements,
        Metrics = p.TrackedMetrics.Export(),
        p.MetaquestData,
        Profile = p.ProfileData.ExportCurrentState(),
        p.PreservedSession
    };

    [Fact]
    public void AWrittenProfileReadsBack()
    {
        GUIDUnion perkA = NewGuid(), perkB = NewGuid(), skin = NewGuid();
        // Sets the category predicates for the profile item collection before the write, so each
        // of the three unlocked guids matches exactly one category: perkA and perkB under perks,
        // skin under skins.
        CloudFunctionMultiplexer.GUIDUnionLoader.Categories[Constants.CloudNames.PLAYER_PROFILE_ITEMS] = new List<CategoryContainer>
        {
            new CategoryContainer("perks", g => g == perkA || g == perkB),
            new CategoryContainer("skins", g => g == skin)
        };
        var ships = new List<ShipLoadoutProfile>
        {
            new ShipLoadoutProfile("Alpha", new Dictionary<string, GUIDUnion> { ["hull"] = NewGuid(), ["engine"] = NewGuid() }),
            new ShipLoadoutProfile("Beta", new Dictionary<string, GUIDUnion> { ["hull"] = NewGuid() })
        };
        // Ship loadout Beta is selected and perk slot 1 is active, so a round trip that lost
        // either selection would change the compared JSON.
        var written = new PlayerProfile(new PlayerData(
            new PlayerLoadoutData { ChassisUUID = NewGuid(), GadgetUUIDs = new List<GUIDUnion> { NewGuid(), NewGuid() }, WeaponUUIDs = new List<GUIDUnion> { NewGuid() } },
            new ShipLoadoutController(ships, "Beta"),
            new PlayerProfileData(new UnitySerializedDictionary<string, string> { ["name"] = "Bob", ["rank"] = "7" }),
            new PlayerPerkData(new CategorisedItemCollection(new List<GUIDUnion> { perkA, perkB, skin }, "unlocks"),
                new List<PerkLoadout> { new PerkLoadout(new Dictionary<GUIDUnion, int> { [perkA] = 2 }), new PerkLoadout(new Dictionary<GUIDUnion, int> { [perkB] = 1, [perkA] = 3 }) }, 1),
            new PlayerRewardsCollection(),
            new PlayerAchievements(new UnitySerializedDictionary<GUIDUnion, PlayerAchievementProgress> { [NewGuid()] = new PlayerAchievementProgress() }, new List<GUIDUnion> { NewGuid() }),
            new PlayerTrackedMetrics(new Dictionary<string, string> { ["kills"] = "12" }),
            new PlayerMetaquestData(new List<string> { "2024-05-01T10:00:00Z" }),
            new PlayerPreservedSessionData(new PreservedGameSession())));

        CloudProfileWriter.WriteProfile(written);
        var readBack = new PlayerProfile(RunUntil(CloudProfileReader.GetProfile()));
        Assert.Equal(JsonConvert.SerializeObject(Comparable(written)), JsonConvert.SerializeObject(Comparable(readBack)));
        // Two slots were written but five are read back, with the fifth empty.
        Assert.Equal(5, readBack.Perks.PerkLoadouts.Count);
        Assert.Empty(readBack.Perks.PerkLoadouts[4].PerkLevels);
    }

    [Fact]
    public void AchievementProgressAndTheSessionKeepTheirCloudContentThroughAWriteBack()
    {
        var id = NewGuid();
        // The test expects a read, a write back and a second read to give back exactly this JSON
        // text, so any reformatting of a value or a change in key order fails.
        const string content = "{\"count\":3,\"startedAt\":\"2025-03-14T09:05:00-07:00\"}";
        // Achievement progress is stored as one object keyed by the achievement id, with the
        // progress content as the value.
        CloudCodeService.SetValue("progress", $"{{\"{id}\":{content}}}");
        CloudCodeService.SetValue("session", content);
        CloudProfileWriter.WriteProfile(new PlayerProfile(RunUntil(CloudProfileReader.GetProfile())));
        var readBack = new PlayerProfile(RunUntil(CloudProfileReader.GetProfile()));
        Assert.Equal(content, JsonConvert.SerializeObject(readBack.Achievements.Data[id]));
        Assert.Equal(content, JsonConvert.SerializeObject(readBack.PreservedSession));
    }

    [Fact]
    public void AnUnsetActivePerkSlotReadsAsZeroAndAFailedClaimedReadAsNone()
    {
        // Only the claimed-achievements call is made to fail. The active slot still reads as 0
        // when it was never set, the claimed list comes back empty instead of throwing, and
        // exactly one log line is written.
        CloudCodeService.Fail(Constants.RPCCalls.ACHIEVEMENT_GET_CLAIMED_ACHIEVEMENTS, RequestErrorCode.ServiceUnavailable);
        Assert.Equal(0, RunUntil(CloudProfileReader.LoadActiveLoadout()));
        Assert.Empty(RunUntil(CloudProfileReader.LoadAchievements()).Claimed);
        Assert.StartsWith("Cloud achievement data inaccessible. ", Logs.Single());
    }

    [Fact]
    public void OldPerksAreReadAsAFlatMap()
    {
        var perk = NewGuid();
        // Old-format perks are a single JSON object that maps a guid string to a level.
        CloudCodeService.SetValue("perks", $"{{\"{perk}\":2}}");

        Assert.Equal(new Dictionary<GUIDUnion, int> { [perk] = 2 }, RunUntil(CloudProfileReader.TryLoadOldPerks()));
    }
}
