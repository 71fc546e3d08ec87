using UnityEngine;
using static Build;

public static partial class Scenes
{
    static void RegisterCakeGame() => Host.RegisterScene("CakeGame", CakeGame);

    /// <summary>The lottery: six cake pieces in the world over six prize templates, the prize table,
    /// the play dialog and the other dialogs; taps reach the pieces through the orthographic camera.</summary>
    static void CakeGame()
    {
        MainCamera(-10, true);
        var game = Go("CakeGame").Add<SFCakeGame>();
        game.gameObject.Add<Animator>();
        game.gameObject.Source();
        game.EatSounds = Clips("eat", 6);
        game.WinSounds = Clips("win", 4);
        game.ZonkSound = Clip("zonk", 0.5f);

        // A skin or trail prize is its whole unlock quantity (5 in Content): AwardPrizes shows the
        // unlocked dialog and puts the skin or trail in use the first time its tokens are added.
        var prizes = Go("Prizes");
        game.ZonkPrize = Prize(prizes.transform, SFItemType.Zonk, 1, 0);
        game.CakePrizes = new[]
        {
            Prize(prizes.transform, SFItemType.Tokens, 5, 3),
            Prize(prizes.transform, SFItemType.Crystals, 10, 3),
            Prize(prizes.transform, SFItemType.Trajectory, 2, 2),
            Prize(prizes.transform, SFItemType.TigerSkinTokens, 5, 1),
            Prize(prizes.transform, SFItemType.PandaSkinTokens, 5, 1),
            Prize(prizes.transform, SFItemType.RainbowTrailTokens, 5, 1),
            Prize(prizes.transform, SFItemType.StarTrailTokens, 5, 1),
        };

        // The pieces hide the templates: a world-space image and a collider each, in two rows.
        var cake = Go("Cake");
        game.CakePieces = new Transform[6];
        game.PrizeTemplates = new SFCakePrizeTemplate[6];
        for (int i = 0; i < 6; i++)
        {
            float x = (i % 3 - 1) * 5, y = i < 3 ? 2.5f : -2.5f;
            game.PrizeTemplates[i] = PrizeTemplate(cake.transform, x, y);
            var piece = Go("CakePiece", cake.transform, x, y);
            piece.Add<BoxCollider2D>(c => c.size = new Vector2(3, 3));
            Img("PieceImage", piece.transform);
            game.CakePieces[i] = piece.transform;
        }

        var canvas = MakeCanvas("CakeGameCanvas");
        game.PlayDialog = Ui("PlayDialog", canvas, 0, 0, 500, 300);
        Label("PlayLabel", Btn("PlayButton", game.PlayDialog, game, "OnPlayButtonClicked").transform, "Play: 10 tokens");
        game.PlayDialog.gameObject.SetActive(false);
        game.BackButton = SelfBtn("BackButton", canvas, game, "OnBackButtonClicked");
        game.BackButton.gameObject.SetActive(false);

        var coins = Ui("NotEnoughCoinsDialog", canvas, 0, 0, 500, 300);
        Label("NotEnoughCoinsMessage", coins, "Not enough tokens");
        Btn("CloseButton", coins, game, "OnNotEnoughCoinsCloseButton", false);
        Btn("BuyButton", coins, game, "OnNotEnoughCoinsCloseButton", true);
        game.NotEnoughCoinsDialog = coins.gameObject.Inactive();

        game.SkinUnlockedDialog = UnlockedDialog("SkinUnlockedDialog", canvas, "Skin unlocked", game, "OnSkinUnlockedWindowClosed");
        game.TrailUnlockedDialog = UnlockedDialog("TrailUnlockedDialog", canvas, "Trail unlocked", game, "OnTrailunlockedWindowClosed");
        game.Fader = Fader(canvas);
    }

    static SFCakePrize Prize(Transform parent, SFItemType item, int quantity, float weight) =>
        Go("Prize_" + item, parent).Add<SFCakePrize>(p => { p.PrizeItem = item; p.Quantity = quantity; p.ChanceMultiplier = weight; });

    /// <summary>Its clips show the prize on OnAppear and hide it again on OnDisappear.</summary>
    static SFCakePrizeTemplate PrizeTemplate(Transform parent, float x, float y)
    {
        var template = Go("PrizeTemplate", parent, x, y, 1).Add<SFCakePrizeTemplate>();
        var shown = Go("Shown", template.transform).Inactive();
        template.PrizeImage = Img("PrizeImage", shown.transform);
        template.QuantityText = Label("Quantity", shown.transform);
        template.Glitter = Go("Glitter", shown.transform).Add<ParticleSystem>().transform;
        template.Cat = Content.Cat("Cat", shown.transform);
        var animator = template.gameObject.Add<Animator>();
        animator.AddClip("OnAppear", a => After(0, () => shown.SetActive(true)));
        animator.AddClip("OnDisappear", a => After(0.3f, () => shown.SetActive(false)));
        return template;
    }

    static Transform UnlockedDialog(string name, Transform canvas, string text, SFCakeGame game, string close)
    {
        var dialog = Ui(name, canvas, 0, 0, 500, 400);
        Label(name.Replace("Dialog", "Message"), dialog, text);
        Go("obj", dialog);
        Btn(name.Replace("Dialog", "CloseButton"), dialog, game, close);
        dialog.gameObject.SetActive(false);
        return dialog;
    }
}
