using UnityEngine;
using UnityEngine.SceneManagement;
using System.Diagnostics;
using System.IO; // Aggiunto per gestire i percorsi dei file e le directory


/// <summary>
/// Starts main.py with "python" from PATH once, and uses serverIsActive in the config to avoid
/// starting it again.
/// </summary>
public class startPythonScript : MonoBehaviour
{
    private System.Diagnostics.Process pythonProcess;

    void Start()
    {
        ChangeSceneWithButton mainMenuManager = GameObject.Find("CanvasMenu").GetComponent<ChangeSceneWithButton>();

          // If the flag stays "true" after a crash, the script is not relaunched until the config
          // is reset by hand.
          if (mainMenuManager.GetConfigValue("serverIsActive").ToString() == "false")
        {
            

            string pythonScriptFile = Path.Combine(Application.dataPath, "main.py");

            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo
            {
                FileName = "python", // Modifica se l'eseguibile di Python è diverso
                Arguments = "\"" + pythonScriptFile + "\"", // Modifica con il nome dello script Python
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };

            pythonProcess = new System.Diagnostics.Process();
            pythonProcess.StartInfo = psi;
            pythonProcess.Start();
            // The redirected output is read and dropped, so a full pipe never stops the server.
            pythonProcess.BeginOutputReadLine();

            // Chiudi il processo Python quando l'applicazione Unity termina
            Application.quitting += StopPythonProcess;

            mainMenuManager.editParamConfig("serverIsActive", "true");

        }
    }

    void StopPythonProcess()
    {
        if (pythonProcess != null && !pythonProcess.HasExited)
        {

            // The flags are reset only when quitting from the menu, because the lookup needs
            // CanvasMenu.
            if(SceneManager.GetActiveScene().name == "mainMenu")
            {
                ChangeSceneWithButton mainMenuManager = GameObject.Find("CanvasMenu").GetComponent<ChangeSceneWithButton>();
                mainMenuManager.editParamConfig("serverIsActive", "false");
                mainMenuManager.editParamConfig("isActiveCalibration", "false");
            }

            pythonProcess.Kill();
            pythonProcess.Dispose();
        }
    }
}
