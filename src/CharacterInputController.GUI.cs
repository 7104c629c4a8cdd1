/*
 * Draws the immediate-mode GUI overlays each GUI pass. While state is load it shows a status label
 * and a centered progress bar, with the bar's fill chosen by how far the load flags have got.
 * While excavando is set by UpdateRunning, it draws a circle under the dig touch. While
 * flyingLegendTime, which UpdateRunning counts down, is positive, it shows the fly on/off text.
 */
using System;
using UnityEngine;

public partial class CharacterInputController : MonoBehaviour
{
    void OnGUI()
    {
        GameSetup.RedimensionarGUI();
        

        //--- LOADING GUI
        if (state == GameState.load)
        {
            // perc stays 0 until the world save/load has finished, so during that phase the black
            // rect covers the whole green bar.
            float perc = 0;

            if (!TerrainGenerator.finishSaveLoadWorld)
            {
                GUI.Label(new Rect(0, 0, GameSetup.ResolutionX, GameSetup.ResolutionY), LanguageSet.GetText(EnumWords.Loading) + "...", StyleSet.Instance.loading);
            }
            else if (!MapVersionTransform.Complete)
            {
                GUI.Label(new Rect(0, 0, GameSetup.ResolutionX, GameSetup.ResolutionY), LanguageSet.GetText(EnumWords.ImportingOldMap) + "...", StyleSet.Instance.loading);
                // filesPercent is a 0 to 100 value scaled to 0 to 1 and rounded to one decimal, so
                // 47 gives 0.5.
                perc = (float)System.Math.Round((MapVersionTransform.filesPercent / 100f), 1);
            }
            else if (TerrainGenerator.worldCompleteTotal > 0)
            {
                GUI.Label(new Rect(0, 0, GameSetup.ResolutionX, GameSetup.ResolutionY), LanguageSet.GetText(EnumWords.Loading) + "...", StyleSet.Instance.loading);
                // For example, 45 done of 120 gives 37.5 (or 37), then 0.375 (or 0.37), which
                // rounds to 0.4.
                perc = (float)System.Math.Round((TerrainGenerator.worldCompletePerc * 100 / (TerrainGenerator.worldCompleteTotal) / 100f), 1);
                // The clamp keeps the black rect's width, ancho * (1 - perc), from going negative.
                if(perc > 1)
                {
                    perc = 1;
                }
            }
            
            // The bar is a tenth of the screen height tall and ten times that wide. On a 1280x720
            // layout it is 72 by 720, at x 280, with its top at y 360.
            float loadingProgressBarAlto = GameSetup.ResolutionY / 10f;
            float loadingProgressBarAncho = loadingProgressBarAlto * 10;
            float posicionX = (GameSetup.ResolutionX - loadingProgressBarAncho) / 2f;
            float posicionY = (GameSetup.ResolutionY / 2f);
            
            Rect rectProgressBar = new Rect(posicionX, posicionY, loadingProgressBarAncho, loadingProgressBarAlto);
            // A 4-pixel-larger black rect behind the bar leaves a 2-pixel border on each side.
            Rect rectProgressBarGris = new Rect(posicionX - 2, posicionY - 2, loadingProgressBarAncho + 4, loadingProgressBarAlto + 4);
            // This covers the unfinished part. At perc 0.4 on a 720-wide bar it starts 288 pixels
            // in and is 432 wide.
            Rect rectProgressBarNegro = new Rect(posicionX + loadingProgressBarAncho * perc, posicionY, loadingProgressBarAncho * (1 - perc), loadingProgressBarAlto);
            
            //command to show the gray fill of the progress bar            
            GUI.DrawTexture(rectProgressBarGris, blackSquare);
            //command to show the green fill of the progress bar
            GUI.DrawTexture(rectProgressBar, progressTexture);
            //command to show the black fill of the progress bar
            GUI.DrawTexture(rectProgressBarNegro, blackSquare);
        }

        //--- EXCAVACION GUI
        if (excavando)
        {
            var pressPositions = rotateTouchPad.getPositionRedimecionada();
            if (pressPositions != Vector2.zero)
            {
                // GUI rects count y from the top, so the touch y is flipped with ResolutionY - y.
                // The 192-square texture is offset by 96 to center on the touch.
                GUI.DrawTexture(new Rect(pressPositions.x - 96, GameSetup.ResolutionY - pressPositions.y - 96, 192, 192), circulo);
            }
        }

        //FLYING TEXT
        if(flyingLegendTime > 0.0f)
        {
            // The rect is fixed and does not scale with resolution.
            GUI.Label(new Rect(480f, 400f, 80f, 40f), LanguageSet.GetText(flyingLegendText), StyleSet.Instance.textoFlotando);
        }
    }
}
