/*
 * Power-up upgrade request naming one code, and a reply with the new status and power-up list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Api4;
namespace Api4
{
    [Serializable]
    public class PowerUpUpgrade_req
    {
        //Modelo
        public int code;
    }
    [Serializable]
    public class PowerUpUpgrade_res
    {
        //Api Datos
        public int serverCurrentTime;
        public bool ApiRespond;
        public UserStatus_smodel status;
        /// <summary>
        /// No initializer, so this stays null if the reply omits it.
        /// </summary>
        public List<UserPowerUps_smodel> userPowerUps;
    }
}
