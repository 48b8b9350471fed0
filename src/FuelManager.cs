/*
 * Keeps a fuel count that regains one point every minutesPerPoint minutes up to maxFuel, with
 * timestamp holding when the next point is due. Updater checks that moment once a second while the
 * game runs. OnApplicationPause saves fuel, the pause time and the seconds left on pause, and on
 * resume credits points for the time away. PayFuel and GainFuel keep the count within 0 to maxFuel
 * and pass old and new values to MainGUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FuelManager : MonoBehaviour {

    public int currentFuel;
    public int maxFuel;
    public int minutesPerPoint = 7;
    public bool timerEnabled = false;

    DateTime timestamp;
    public Text debugLabel;
    bool timestampCreated = false;
    public int diff;

    public void OnApplicationPause(bool mode)
    {
        if (mode)
        {
            DateTime a = DateTime.Now;
            PlayerPrefs.SetString("TimePaused", a.ToBinary().ToString());
            PlayerPrefs.SetInt("Fuel", currentFuel);
            // Seconds left until the next point; this is negative when timestamp has already
            // passed, as it can while fuel is full.
            int t = (int)timestamp.Subtract(DateTime.Now).TotalSeconds;
           PlayerPrefs.SetInt("Seconds", t);
            PlayerPrefs.Save();
           
        }
        else
        {
            MainGUI.Me.LoadFuelMarkers();
            if (PlayerPrefs.HasKey("Fuel"))
            {
                currentFuel = Convert.ToInt32(PlayerPrefs.GetInt("Fuel"));

            }
            else
                currentFuel = maxFuel;

            if (PlayerPrefs.HasKey("TimePaused"))
            {
                int fuelIncrease = 0;
                DateTime time = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("TimePaused")));
                int sec = PlayerPrefs.GetInt("Seconds");
                TimeSpan tt = DateTime.Now.Subtract(time);
                double ts = tt.TotalSeconds;
                // Example with minutesPerPoint 7 (m = 420), sec 100 and 1000 seconds away: the
                // first point uses 100, leaving 900; two more full intervals leave 60, giving 3
                // points, and the next comes in 420 - 60 = 360 seconds.
                if (ts >= sec)
                {
                    ts -= sec;
                    fuelIncrease++;
                    double m = minutesPerPoint * 60;
                    while (ts >= m)
                    {
                        fuelIncrease++;
                        ts -= m;
                    }
                    // Points beyond maxFuel are dropped, and when fuel ends full no new timestamp
                    // is set.
                    while (currentFuel + fuelIncrease > maxFuel)
                    {
                        fuelIncrease--;
                    }
                    if (currentFuel + fuelIncrease < maxFuel)
                    {
                        timestamp = DateTime.Now.AddSeconds((m-ts));
                        timestampCreated = true;
                    }

                }
                else
                {
                    double m = minutesPerPoint * 60;

                    // Away for less than the remaining wait: the timer resumes with what was left,
                    // so sec 100 after 30 seconds away gives 70 seconds.
                    m = (sec - ts);
                    timestamp = DateTime.Now.AddSeconds(m);
                    timestampCreated = true;
                }
                // In the short-absence branch this passes zero, which only refreshes the fuel GUI.
                GainFuel(fuelIncrease);
            }
        }
    }

    // Use this for initialization
    void Start () {
        // Keeps a timestamp already set by the resume path instead of starting a default interval.
        if (!timestampCreated)
        {
            timestamp = DateTime.Now.AddMinutes(minutesPerPoint);
        }
        MainGUI.Me.LoadFuelMarkers();
        StartCoroutine(Updater());
    }

    public void PayFuel(int amount)
    {
        int oldFuel = currentFuel;
        // Regeneration is idle at full, so spending from full starts a fresh interval now.
        if (currentFuel == maxFuel)
        {
            timestamp = DateTime.Now.AddMinutes(minutesPerPoint);
        }
        // The sign of amount is ignored, so negative values from RandomFuel still subtract.
        currentFuel -= Mathf.Abs(amount);
        if (currentFuel < 0)
            currentFuel = 0;

        int currentF = currentFuel;
        MainGUI.Me.UpdateFuelGUI(oldFuel,currentF);
    }

    public void GainFuel(int amount)
    {
        int oldFuel = currentFuel;
        currentFuel += amount;
        int leftOverFuel = amount;
        if (currentFuel > maxFuel)
        {
            leftOverFuel = maxFuel - currentFuel;
            currentFuel = maxFuel;
        }

        int currentF = currentFuel;
        MainGUI.Me.UpdateFuelGUI(oldFuel, currentF);
    }

    IEnumerator Updater()
    {
        while (true)
        {
            
            if (currentFuel == maxFuel)
            {
                MainGUI.Me.fuelPopup.fuelWaitLabel.text = string.Empty;
            }
            else
            {
                TimeSpan ts = timestamp.Subtract(DateTime.Now);
                if (ts.TotalSeconds <= 0)
                {
                    GainFuel(1);
                    // The next interval counts from this check, not from the timestamp that
                    // passed.
                    timestamp = DateTime.Now.AddMinutes(minutesPerPoint);
                    ts = timestamp.Subtract(DateTime.Now);
                }
                // Minutes and seconds are not zero-padded, so 6 minutes 5 seconds shows as 6:5.
                MainGUI.Me.fuelPopup.fuelWaitLabel.text = "WAIT: " + ts.Minutes + ":" + ts.Seconds;
            }
            yield return new WaitForSeconds(1);
        }
    }

    public void RandomFuel()
    {
        // Integer Range excludes the maximum, giving -6 to 5.
        int i = UnityEngine.Random.Range(-6, 6);
        if (i >= 0)
            GainFuel(i);
        else
            PayFuel(i);
    }

    public void MaxFuel()
    {
        // Adding maxFuel to a non-negative count always reaches the cap, which GainFuel clamps, so
        // this fills the tank.
        GainFuel(maxFuel);
    }
    
}
