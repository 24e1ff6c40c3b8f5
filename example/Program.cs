// The start: plays the engine's part, and no more, for one small scene built in code: a door that
// opens while the player stands in its zone, and an FPS counter. Prints what they show once a second.
using System;
using FMODUnity;
using TMPro;
using UnityEngine;

Host.Reset();

var door = new GameObject("Door");
var animator = door.AddComponent<Animator>();
var doorFrame = door.AddComponent<DoorFrame>();
Host.Set(doorFrame, "animator", animator);
Host.Set(doorFrame, "doorClip", new EventReference { Path = "event:/Door" });
Host.Set(doorFrame, "paramName", "Door");
Host.Set(doorFrame, "labelToOpening", "Opening");
Host.Set(doorFrame, "labelToFinish", "Finish");

var zone = new GameObject("DoorZone");
var zoneCollider = zone.AddComponent<SphereCollider>();
zoneCollider.radius = 1;
Host.Set(zone.AddComponent<DoorZone>(), "doorFrame", doorFrame);

var player = new GameObject("Player") { tag = "Player" };
var playerCollider = player.AddComponent<SphereCollider>();
player.transform.position = new Vector3(0, 0, -2);

var counter = new GameObject("FPS");
var counterText = counter.AddComponent<TMP_Text>();
counterText.text = "FPS: -";
Host.Set(counter.AddComponent<FPSCounter>(), "counterText", counterText);

var inside = false;
for (var frame = 1; frame <= 300; frame++)
{
    // The player walks through the zone at 1 m/s; the physics engine's part is to report the
    // trigger's enter and exit.
    player.transform.position += new Vector3(0, 0, 1 / 60f);
    var touching = Vector3.Distance(player.transform.position, zone.transform.position) < zoneCollider.radius + playerCollider.radius;
    if (touching != inside)
    {
        inside = touching;
        zone.SendMessage(inside ? "OnTriggerEnter" : "OnTriggerExit", playerCollider);
    }

    Host.Step(1 / 60f);
    if (frame % 60 == 0)
    {
        Console.WriteLine($"{frame / 60} s: door {animator.NormalizedTime:0.00}, {counterText.text}");
    }
}
