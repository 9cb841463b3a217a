// Plays the engine's part: registers the scenes, builds their objects and runs frames, as a player
// would go from the menu into level 1, through a bog into a chasing enemy.
using System;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

bool loaded = false;
int loads = 0;
SceneManager.sceneLoaded += (scene, mode) => loaded = true;

Engine.RegisterScene("scenes/Menu", 0, () => new GameObject("InitGame").AddComponent<InitGame>());
Engine.RegisterScene("scenes/SelectLevel", 1, () => { });
Engine.RegisterScene("scenes/levels/level-1", 5, BuildLevel1);

SceneManager.LoadScene("scenes/Menu");
Run(2);
GameGlobal.instance.toNextLevel();
Run(2);

Input.SetAxis("Horizontal", 1f);
var gocha = GameObject.Find("Gocha").GetComponent<GochaController>();
float walkVelocity = gocha.maxWalkVelocity;
for (int frame = 0; frame < 1000 && !gocha.die; frame++)
{
    Run(1);
    if (gocha.maxWalkVelocity != walkVelocity)
    {
        walkVelocity = gocha.maxWalkVelocity;
        Console.WriteLine($"[example] walk velocity {walkVelocity} at {gocha.transform.position}");
    }
}
Console.WriteLine($"[example] the player died at {gocha.transform.position}");

for (int reloads = loads + 1, frame = 0; frame < 100 && loads < reloads; frame++)
{
    Run(1);
}
Run(10);

Console.WriteLine($"[example] the player stands at {GameObject.Find("Gocha").transform.position}");
Console.WriteLine($"[example] opened levels: {GameGlobal.instance.openedLevels}");
Console.WriteLine($"[example] save file: {Application.persistentDataPath}/gochadata");

void Run(int frames)
{
    for (int i = 0; i < frames; i++)
    {
        Engine.RunFrames(1);
        if (loaded)
        {
            loaded = false;
            loads++;
            Scene scene = SceneManager.GetActiveScene();
            Console.WriteLine($"[example] scene {scene.path} loaded, build index {scene.buildIndex}, music {SoundManager.instance.musicSource.clip.name}");
        }
    }
}

static GameObject Box(string name, Vector2 position, Vector2 size, bool trigger = false)
{
    var o = new GameObject(name);
    o.transform.position = position;
    var box = o.AddComponent<BoxCollider2D>();
    box.size = size;
    box.isTrigger = trigger;
    return o;
}

static void BuildLevel1()
{
    GameObject gocha = Box("Gocha", new Vector2(0f, 0.5f), new Vector2(1f, 1f));
    gocha.tag = "Player";
    gocha.AddComponent<Rigidbody2D>();
    gocha.AddComponent<GochaController>();

    Box("Ground", new Vector2(15f, -0.5f), new Vector2(40f, 1f));

    var bog = Box("Bog", new Vector2(5f, 0.5f), new Vector2(3f, 1f), true).AddComponent<BogEnemy>();
    bog.maxSpeed = 1.5f;
    bog.jumpForce = 3f;

    GameObject enemy = Box("Angrien", new Vector2(14f, 0.5f), new Vector2(1f, 1f));
    enemy.tag = "Enemy";
    enemy.AddComponent<Rigidbody2D>();
    var sight = enemy.AddComponent<BoxCollider2D>();
    sight.size = new Vector2(8f, 2f);
    sight.isTrigger = true;
    var chaser = enemy.AddComponent<EnemyAngrien>();
    chaser.skeleton = enemy.AddComponent<SkeletonAnimation>();
    chaser.speedAngry = 100f;

    var dieMenu = new GameObject("DieMenu");
    dieMenu.SetActive(false);
    new GameObject("PlayButton").AddComponent<Button>().transform.parent = dieMenu.transform;
    new GameObject("DieText").AddComponent<Text>().transform.parent = dieMenu.transform;
    var dieManager = new GameObject("DieManager").AddComponent<DieManager>();
    dieManager.AdManager = dieManager.gameObject.AddComponent<AdManager>();
    dieManager.DieMenu = dieMenu;

    var pauseMenu = new GameObject("PauseMenu");
    pauseMenu.SetActive(false);
    new GameObject("PauseManager").AddComponent<PauseManager>().pauseMenu = pauseMenu;
}
