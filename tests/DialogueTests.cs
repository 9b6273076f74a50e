/*
 * Xunit tests run Dialogue System conversations and related game components in the demo scene.
 * Setup installs a fade dialogue UI in either a Unity UI or a TextMeshPro variant, adds the
 * three-response conversation Talk and places an NPC trigger. Buttons reads the response buttons
 * the UI instantiated, and Click wires up one of them and fires it. Tests start conversations with
 * OnUse, step frames, and check subtitles, button state, fades and DialogueManager state, logging
 * intermediate values to the xunit output.
 */
using System;
using System.IO;
using System.Linq;
using PixelCrushers.DialogueSystem;
using PixelCrushers.DialogueSystem.ChatMapper;
using PixelCrushers.DialogueSystem.TextMeshPro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

public class DialogueTests
{
    readonly ITestOutputHelper output;
    public DialogueTests(ITestOutputHelper output) { this.output = output; }

    static DialogueManager DM { get { return DialogueManager.Instance; } }

    /// <summary>The DemoScene with a fade dialogue UI (response template with Button, CanvasGroup, response button and
    /// RecordClickedButton component), the conversation "Talk" and an NPC with a ConversationTrigger.</summary>
    static ConversationTrigger Setup(bool tmpro = false)
    {
        DemoScene.Start();
        // The UI class picks which response button and which RecordClickedButton variant go on the
        // template, so all three must change together.
        var ui = (UnityUIDialogueUI)new GameObject("DialogueUI").AddComponent(tmpro ? typeof(TMProFadeDialogueUI) : typeof(FadeResponseDialogueUI));
        var template = DemoScene.Child(DemoScene.Child(ui.gameObject, "Responses"), "Template");
        // The template stays inactive; only the copies listed by Buttons are clicked.
        template.SetActive(false);
        template.AddComponent<Button>();
        template.AddComponent<CanvasGroup>();
        ui.dialogue.responseMenu.buttonTemplate = tmpro ? template.AddComponent<TextMeshProResponseButton>() : template.AddComponent<UnityUIResponseButton>();
        template.AddComponent(tmpro ? typeof(RecordClickedButtonInTMProFadeDialogueUI) : typeof(RecordClickedButtonInDialogueUI));
        DM.displaySettings.dialogueUI = ui;
        // In Talk the NPC says Hello with responses A, B and C. B leads to the player line B! and
        // then the NPC's Bye, while C leads to the player line C! and then ends. A true first
        // argument marks a player line, since C! appears on the pc subtitle.
        DialogueManager.AddConversation(new Conversation("Talk", new DialogueLine(false, "Hello",
            new Response("A"), new Response("B", new DialogueLine(true, "B!"), new DialogueLine(false, "Bye")),
            new Response("C", new DialogueLine(true, "C!")))));
        var trigger = new GameObject("NPC").AddComponent<ConversationTrigger>();
        // The NPC stands at x 5, and the reposition test expects the UI at the player's position,
        // not this one.
        trigger.transform.position = new Vector3(5f, 0f, 0f);
        trigger.conversation = "Talk";
        return trigger;
    }

    /// <summary>
    /// A fresh array on every read; callers keep their own copy to see the old buttons after a
    /// later Continue.
    /// </summary>
    static GameObject[] Buttons { get { return DM.displaySettings.dialogueUI.dialogue.responseMenu.instantiatedButtons.ToArray(); } }

    /// <summary>A click on a response button whose onClick is wired to its RecordClickedButton component.</summary>
    static void Click(GameObject button)
    {
        var b = button.GetComponent<Button>();
        var tmp = button.GetComponent<RecordClickedButtonInTMProFadeDialogueUI>();
        // The TMPro recorder is used when present, otherwise the plain one; the listener is added
        // just before Invoke, so onClick runs it in this same call.
        b.onClick.AddListener(tmp != null ? tmp.OnClick : button.GetComponent<RecordClickedButtonInDialogueUI>().OnClick);
        b.onClick.Invoke();
    }

    [Fact]
    public void ConversationTriggerRunsLineResponsesAndEnd()
    {
        var trigger = Setup();
        var player = MainCharacter.Instance.transform;
        // Starting Talk with the player's transform must make the player the current actor.
        trigger.gameObject.SendMessage("OnUse", player);
        var ui = DM.displaySettings.dialogueUI.dialogue;
        output.WriteLine($"npc '{ui.npcSubtitle.currentSubtitle?.text}' responses {Buttons.Length}");
        Assert.Same(player, DialogueManager.CurrentActor);
        Assert.Equal("Hello", ui.npcSubtitle.currentSubtitle.text);
        Assert.Equal(3, Buttons.Length);
        // Index 2 is response C, whose line C! ends the conversation after one Continue.
        Click(Buttons[2]);
        output.WriteLine($"pc '{ui.pcSubtitle.currentSubtitle?.text}'");
        Assert.Equal("C!", ui.pcSubtitle.currentSubtitle.text);
        DialogueManager.Continue();
        Assert.False(DialogueManager.IsConversationActive);
    }

    void ClickFadesOthers(bool tmpro)
    {
        Setup(tmpro).OnUse(MainCharacter.Instance.transform);
        // With a 0.5 s fade, at 15 frames (0.25 s) an unclicked button is about half faded. After
        // 35 frames (about 0.58 s) the clicked B stays at 1 while A and C reach 0.
        DemoScene.Set(DM.displaySettings.dialogueUI, "responseFadeDuration", 0.5f);
        var buttons = Buttons;
        Click(buttons[1]);
        // The click disables every button at once, including the clicked one.
        Assert.All(buttons, b => Assert.False(b.GetComponent<Button>().interactable));
        DemoScene.Step(15);
        var mid = buttons.Select(b => b.GetComponent<CanvasGroup>().alpha).ToArray();
        DemoScene.Step(20);
        var end = buttons.Select(b => b.GetComponent<CanvasGroup>().alpha).ToArray();
        output.WriteLine($"alpha at 0.25s {string.Join(",", mid)}, at 0.58s {string.Join(",", end)}");
        Assert.InRange(mid[0], 0.4f, 0.6f);
        Assert.Equal(new[] { 0f, 1f, 0f }, end);
    }

    [Fact]
    public void FadeResponseDialogueUIKeepsClickedAndFadesOthers()
    {
        ClickFadesOthers(false);
    }

    [Fact]
    public void TMProFadeDialogueUIFadesOthersAndNpcLineDestroysButtons()
    {
        ClickFadesOthers(true);
        var buttons = Buttons;
        // After B! comes the NPC line Bye, and one frame later the old buttons must be gone;
        // Unity's == reports destroyed objects as null.
        DialogueManager.Continue();
        DemoScene.Step(1);
        output.WriteLine($"after NPC line: {Buttons.Length} buttons, old destroyed {buttons.All(b => b == null)}");
        Assert.Empty(Buttons);
        Assert.All(buttons, b => Assert.True(b == null));
    }

    [Fact]
    public void FinalFatherLetterShowRunsConversationAndEndClearsVisible()
    {
        DemoScene.Start();
        DM.displaySettings.dialogueUI = new GameObject("DialogueUI").AddComponent<UnityUIDialogueUI>();
        DialogueManager.AddConversation(new Conversation("Letter", new DialogueLine(false, "Dear son")));
        // The root stays inactive while its trigger child and FinalFatherLetter are added, so both
        // exist when it activates.
        var root = new GameObject("FinalFatherLetter");
        root.SetActive(false);
        var trigger = DemoScene.Add<ConversationTrigger>(root, "Trigger");
        trigger.conversation = "Letter";
        trigger.actor = root.transform;
        var letter = root.AddComponent<FinalFatherLetter>();
        root.SetActive(true);
        // Show must make the letter visible and start Letter, and ending that conversation through
        // Continue must clear isVisible.
        letter.Show();
        output.WriteLine($"visible {letter.isVisible} active {DialogueManager.IsConversationActive}");
        Assert.True(letter.isVisible && DialogueManager.IsConversationActive);
        DialogueManager.Continue();
        output.WriteLine($"after end: visible {letter.isVisible}");
        Assert.False(letter.isVisible);
    }

    [Fact]
    public void DebugConversationSpaceStartsOnceAndNotWhenTriggerDisabled()
    {
        var trigger = Setup();
        new GameObject("Debug").AddComponent<DebugConversation>().usedNPC = trigger.gameObject;
        // The first Space press with the trigger disabled must not start anything.
        trigger.enabled = false;
        EngineHost.PressKey(KeyCode.Space);
        DemoScene.Step(1);
        Assert.False(DialogueManager.IsConversationActive);
        trigger.enabled = true;
        EngineHost.PressKey(KeyCode.Space);
        DemoScene.Step(1);
        output.WriteLine($"active {DialogueManager.IsConversationActive} actor {DialogueManager.CurrentActor?.name}");
        Assert.Same(MainCharacter.Instance.transform, DialogueManager.CurrentActor);
        // A further Space during the active conversation must not log a Can't start message.
        EngineHost.PressKey(KeyCode.Space);
        DemoScene.Step(1);
        Assert.DoesNotContain(EngineHost.Logs, l => l.message.Contains("Can't start"));
    }

    [Fact]
    public void RepositionDialogueUICanvasPlacesUIAtActorPlusOffset()
    {
        var trigger = Setup();
        // Right after OnUse, the UI is expected at the player's position plus 4 units up.
        DM.gameObject.AddComponent<RepositionDialogueUICanvas>();
        var player = MainCharacter.Instance.transform;
        trigger.OnUse(player);
        var pos = DM.displaySettings.dialogueUI.transform.position;
        output.WriteLine($"player {player.position} npc {trigger.transform.position} ui {pos}");
        Assert.Equal(player.position + new Vector3(0f, 4f, 0f), pos);
    }

    [Fact]
    public void ButtonChangeLanguageChangesLocalizedText()
    {
        DemoScene.Start();
        var table = DM.displaySettings.localizationSettings.localizedText;
        table.Add("en", "Hello", "Hello");
        table.Add("it", "Hello", "Ciao");
        var text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
        var button = new GameObject("Italian").AddComponent<ButtonChangeLanguage>();
        DialogueManager.SetLanguage("en");
        // The field is set again after the language change and then must read Ciao.
        ZENDATRAUtils.SetLocalizedTextField(text, "Hello");
        Assert.Equal("Hello", text.text);
        button.languageCode = "it";
        button.ChangeLanguage();
        ZENDATRAUtils.SetLocalizedTextField(text, "Hello");
        output.WriteLine($"{DialogueManager.Language}: '{text.text}'");
        Assert.Equal("Ciao", text.text);
    }

    [Fact]
    public void SetTimeoutInSequenceSetsResponseTimeout()
    {
        var trigger = Setup();
        // The first line's sequence runs SetTimeout, and one frame after the start responseTimeout
        // must be 5.
        DM.conversations[0].lines[0].sequence = "SetTimeout(5)";
        trigger.OnUse(MainCharacter.Instance.transform);
        DemoScene.Step(1);
        output.WriteLine($"responseTimeout {DM.displaySettings.inputSettings.responseTimeout}");
        Assert.Equal(5f, DM.displaySettings.inputSettings.responseTimeout);
    }

    [Fact]
    public void ChatMapperSaveLoadFromFileAndTextAssetAndMalformedFails()
    {
        // Saves a project, reloads it from the path and from TextAsset text, then overwrites the
        // file with truncated XML and expects InvalidOperationException.
        var dir = Directory.CreateTempSubdirectory("chatmapper").FullName;
        var file = Path.Combine(dir, "project.xml");
        ChatMapperTools.Save(new ChatMapperProject { Title = "Zendatra", Version = "1.2", Author = "Writer" }, file);
        var fromFile = ChatMapperTools.Load(file);
        var fromAsset = ChatMapperTools.Load(new TextAsset(File.ReadAllText(file)));
        output.WriteLine($"file: {fromFile.Title} {fromFile.Version} {fromFile.Author}; asset: {fromAsset.Title} {fromAsset.Author}");
        Assert.Equal(("Zendatra", "1.2", "Writer"), (fromFile.Title, fromFile.Version, fromFile.Author));
        Assert.Equal("Zendatra", fromAsset.Title);
        File.WriteAllText(file, "<ChatMapperProject Title=");
        Assert.Throws<InvalidOperationException>(() => ChatMapperTools.Load(file));
        // The directory is deleted only when every assertion before it passes.
        Directory.Delete(dir, true);
    }
}
