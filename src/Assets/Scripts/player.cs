/*
 * Drives one networked ship: movement, targeting, shooting, damage, respawn and the saved stats
 * behind them. The stats are SyncVar strings passed through Encryptor.encrypt and read back with
 * Encryptor.decrypt. The owning client finds the scene joystick and UI, loads its record over
 * HTTP, pushes input and name to the server through commands, and re-posts its stats every second.
 * Each frame the server moves the ship, picks the nearest player or asteroid within targetMaxDist,
 * turns the sprite and fires bullets. Kills, damage and respawns run on the server, which tells
 * the owning client through RPCs and SyncVars.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mirror;
public class player : NetworkBehaviour
{
    [Header("Developer data")]
    public string _health;
    public string _asteroidsDestroyed;
    public string _playersDestroyed;
    public string _balance;
    public string _tempBalance;
    public bool devMode;

    /// <summary>
    /// The stat strings below stay empty until readPlayerData fills them, so several methods check
    /// Length &gt; 0 to know whether the record has loaded before they decrypt.
    /// </summary>
    [SyncVar]public string pname;
    [SyncVar] public string health;
    [SyncVar] public string asteroidsDestroyed;
    [SyncVar] public string playersDestroyed;
    [SyncVar] public string crypto;
    [SyncVar] public string tempCrypto;
    /// <summary>
    /// Index into shipLevelsImgs, from 0 to 9, so the array needs ten sprites.
    /// </summary>
    [SyncVar] public int playerShipLevel;
    public Sprite[] shipLevelsImgs;
    public SpriteRenderer shipSprite;
    public RectTransform healthOverlay;
    public Transform sprite;
    public joystick joyStick;
    public float movingSpeed;
    /// <summary>
    /// Last joystick vector received through CmdUpdateInput; the server keeps moving the ship by
    /// this value until a new one arrives.
    /// </summary>
    public Vector2 input;
    public playerSceneData pdata;
    public float maxHealth = 100f;

    [Header("Shooting")]
    public GameObject explosion;
    public GameObject bulletPref;
    public AudioClip boltSound;
    public Transform bulletSpawnPos;
    public float rotSmooth = 5f;
    public float nextBulletWaitTime;
    public bool shooting = false;
    
    [SyncVar]public GameObject nearestPlayer;
    public float distToPlayer;
    public float playerMaxDist;

    [SyncVar]public GameObject nearestAsteroid;
    public float distToAsteroid;
    public float asteroidMaxDist;

    [Header("SFX")]
    public AudioClip savePointSFX;
    public AudioClip damageSFX;


     public enum targets{asteroid,enemy,None};
    public targets curTarget;
    /// <summary>
    /// Single range used for both player and asteroid targeting and for dropping a target in
    /// updateTargetInfo.
    /// </summary>
    public float targetMaxDist = 10;
    private List<player> players;
    private List<pickupItem> asteroids;

    /// <summary>
    /// Position at the start of the frame, before the server translates the ship; updateRotation
    /// uses it to find this frame's movement.
    /// </summary>
    private Vector3 prevPos;
    private Quaternion defRot;
    private float bulletTimer;
    #region Booting

    /// <summary>
    /// Every copy spawns at a random map point, but only the owning client starts the one-second
    /// save loop.
    /// </summary>
    void Start()
    {
        transform.position = FindObjectOfType<pickupItemsSpawn>().randomPointOnMap();
        if(isLocalPlayer){
            StartCoroutine(savePlayerData());
        }
    }

    void Update()
    {
        // Runs on every copy: the stat UI only fills for the local player, and the sprite refresh
        // waits until the balance has loaded.
        updatePlayerStat();
        if(crypto.Length > 0){
            updateShipImg();
        }
        if(isLocalPlayer){
            // The joystick and scene UI may not exist yet, so the local player keeps searching
            // each frame. Until it finds them the whole Update returns early, which also skips the
            // server block below on a host.
            if(joyStick == null){
                if(FindObjectOfType<joystick>() != null){
                    joyStick = FindObjectOfType<joystick>();
                    pdata = FindObjectOfType<playerSceneData>();
                    pdata.p = this;
                    callUpdatePlayerName();
                    // Sends the initial vector once; after that, input is only sent while the
                    // stick is touched.
                    CmdUpdateInput(joyStick.input);
                }else{
                    return;
                }
            }
            if(joyStick.touchDown){
                CmdUpdateInput(joyStick.input);
            }
            updateTargetInfo();
            updateDev();
        }
        
        prevPos = transform.position;
        // From here on only the server moves and aims the ship and shoots. Clients see the results
        // through network sync.
        if(!isServer){
            return;
        }
        transform.Translate(movingSpeed *  input * Time.deltaTime);
        getNearestPlayer();
        updateRotation();
        checkAndShoot();
        
    }
    [Command]
    void CmdUpdateInput(Vector2 _input){
        input = _input;
    }


    void updateDev(){
        // Copies readable values into the inspector fields for debugging. Empty SyncVars are
        // skipped so nothing is decrypted before the record loads.
        if(devMode){
            if(health.Length > 0){
                _health = Encryptor.decrypt(health);
            }
            if(asteroidsDestroyed.Length > 0){
                _asteroidsDestroyed = Encryptor.decrypt(asteroidsDestroyed);
            }
            if(playersDestroyed.Length > 0){
                _playersDestroyed = Encryptor.decrypt(playersDestroyed);
            }
            if(crypto.Length > 0){
                _balance = Encryptor.decrypt(crypto);
            }
            if(tempCrypto.Length > 0){
                _tempBalance = Encryptor.decrypt(tempCrypto);
            }
        }
    }
    #endregion


    #region Player Save Data

    IEnumerator readPlayerData(){
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("name", pname);
        WWW req = new WWW("http://game-server.example/orbitmmo/callplayerinfo.php", wwwForm);
        yield return req;
        Debug.Log(req.text);
        // The reply is split on "<td>" cells with empty entries dropped. Index 0 is not read, 1 is
        // balance, 2 temp balance, 3 health, 4 asteroids and 5 players, so a reply with fewer than
        // six cells throws here.
        string[]seperator = {"<td>"};
        string[] opt;
        string shipHealth,
        balance,
        tempBalance,
        destroyedAsteroids,
        destroyedPlayers;


        opt = req.text.Split(seperator, System.StringSplitOptions.RemoveEmptyEntries);
        shipHealth = Encryptor.encrypt(opt[3]);
        balance = Encryptor.encrypt(opt[1]);
        tempBalance = Encryptor.encrypt(opt[2]);
        destroyedAsteroids = Encryptor.encrypt(opt[4]);
        destroyedPlayers = Encryptor.encrypt(opt[5]);

        // The host writes the SyncVars directly, while a client asks the server to do it.
        if(isServer){
            updatePlayerSaveData(shipHealth,balance,tempBalance, destroyedAsteroids, destroyedPlayers);
        }else{
            CmdupdatePlayerSaveData(shipHealth,balance,tempBalance, destroyedAsteroids, destroyedPlayers);
        }
    }
    [Command]
    void CmdupdatePlayerSaveData(string _health, string balance, string tempBalance, string destroyedAsteroids, string destroyedPlayers ){
        StartCoroutine(readPlayerData()); // the server reads the pilot's record itself
    }
    /// <summary>
    /// Only runs on the server, because changes to SyncVars made there are the ones sent to
    /// clients.
    /// </summary>
    void updatePlayerSaveData(string _health, string balance, string tempBalance, string destroyedAsteroids, string destroyedPlayers){
        health = _health;
        crypto = balance;
        tempCrypto = tempBalance;
        asteroidsDestroyed = destroyedAsteroids;
        playersDestroyed = destroyedPlayers;
    }

    /// <summary>
    /// Only the owner works out the level from its balance and reports it. Every copy then draws
    /// the synced playerShipLevel.
    /// </summary>
    void updateShipImg(){
        if(isLocalPlayer){
            int bal = int.Parse(Encryptor.decrypt(crypto));
            int lvl = 0;
            // Each 1000 of balance adds one level, capped at 9: a balance of 2500 fails the checks
            // below 1000 and 2000 and stops at "< 3000", so lvl is 2.
            if(bal < 1000){
                lvl = 0;
            }else if(bal < 2000){
                lvl = 1;
            }else if(bal < 3000){
                lvl = 2;
            }else if(bal < 4000){
                lvl = 3;
            }else if(bal < 5000){
                lvl = 4;
            }else if(bal < 6000){
                lvl = 5;
            }else if(bal < 7000){
                lvl = 6;
            }else if(bal < 8000){
                lvl = 7;
            }else if(bal < 9000){
                lvl = 8;
            }else{
                lvl = 9;
            }
            if(!isServer){
                CmdchangeShipLevel(lvl);
            }else{
                playerShipLevel = lvl;
            }
        }
         shipSprite.sprite = shipLevelsImgs[playerShipLevel];
    }
    [Command]
    void CmdchangeShipLevel(int lvl){
        playerShipLevel = lvl;
    }

    #endregion

    #region Target And Shooting
     [ClientRpc]
    public void RpcFocusEnemy(GameObject target){
        // Sent to all clients, but only the owner stores the target, since it alone draws the
        // target panel.
        if(!isLocalPlayer){
            return;
        }
        nearestPlayer = target;
        curTarget = targets.enemy;
    }
     [ClientRpc]
    public void RpcFocusAsteroid(GameObject ast){
        if(!isLocalPlayer){
            return;
        }
        nearestAsteroid = ast;
        curTarget = targets.asteroid;
    }

    /// <summary>
    /// Lets a caller on either side start damage, and the damage itself is always worked out by
    /// attackPlayer.
    /// </summary>
    public void callAttackPlayer(GameObject shooter, GameObject target, int amnt){
        if(!isServer){
            CmdAttackPlayer(shooter, target, amnt);
            return;
        }
        attackPlayer(shooter, target, amnt);
    }
    [Server]
    public void CmdAttackPlayer(GameObject shooter,GameObject target,int amnt){
        attackPlayer(shooter,target,amnt);
    }
    /// <summary>
    /// Decodes the target's health, subtracts amnt and plays the hurt effect on its owner. At zero
    /// or below it starts the respawn with this ship as the killer; otherwise it writes the new
    /// health back. Example: health "30" hit for 40 gives -10, which triggers a respawn.
    /// </summary>
    void attackPlayer(GameObject shooter, GameObject target, int amnt){
        player p = target.GetComponent<player>();
        int t_health = int.Parse(Encryptor.decrypt(p.health));
        t_health -= amnt;
         p.RpcHurtFX();
        if(t_health <= 0){
           
            Debug.Log("YOU DIED");
           
            if(!p.isServer){
                p.CmdRequestRespawn(this.gameObject);
                 
                 p.showDeathText();
            }else{
                p.respawn(this.gameObject);
            }
               
        }else{
            // Health is only written on survival; on death, respawn resets it to "100" instead.
            p.health = Encryptor.encrypt(t_health.ToString());
        }
    }
    #endregion
    void callUpdatePlayerName(){
        // pname must be set before readPlayerData starts, because that coroutine posts it as the
        // lookup key.
        pname = PlayerPrefs.GetString("address");
        
        StartCoroutine(readPlayerData());
        pdata.playernameTxt.text = pname;
        Debug.Log(pname);
        CmdChangePlayerName(pname);

    }
    [Command]
    void CmdChangePlayerName(string _pname){
        pname = _pname;
        RpcChangeName(_pname);
    }
     [ClientRpc]
    void RpcChangeName(string _name){
        if(isLocalPlayer){
            return;
        }
        pname = _name;
        Debug.Log("Changed name of client : " + _name);
    }
    void updatePlayerStat(){
        if(isLocalPlayer && pdata != null && health.Length > 0){
            pdata.healthTxt.text = Encryptor.decrypt(health) + " HP";
            // The bar's x scale is health divided by maxHealth: 75 health with maxHealth 100 gives
            // 0.75.
            pdata.healthBar.localScale = new Vector2(float.Parse(Encryptor.decrypt(health))/ maxHealth ,1);
            pdata.balanceTxt.text = Encryptor.decrypt(crypto);
            pdata.tempBalanceTxt.text = Encryptor.decrypt(tempCrypto);
            pdata.asteroidTxt.text = Encryptor.decrypt(asteroidsDestroyed);
            pdata.playerTxt.text = Encryptor.decrypt(playersDestroyed);
        }
    }
     [Server]void CmdRequestRespawn(GameObject target){
        respawn(target);
    }
    /// <summary>
    /// Runs on the server for the dead ship. It spawns the explosion at the old position before
    /// moving, resets health, moves to a new random point and then charges the loss to the killer
    /// given by target.
    /// </summary>
    void respawn(GameObject target){
            if(isLocalPlayer){
                StartCoroutine(deathTxt());
            }
            Debug.Log("Player : " + target.GetComponent<player>().pname + " is respawning now, Health resetting");
            NetworkServer.Spawn(Instantiate(explosion, transform.position,Quaternion.identity));
            Debug.Log("Reset health : " + health);
            health = Encryptor.encrypt("100");
            Debug.Log("health resetted : " + health);
            var pos =FindObjectOfType<pickupItemsSpawn>().randomPointOnMap();
            transform.position = pos;
            
            StartCoroutine(lossCryptoOnDestroy(target));
            // Position is sent explicitly so the owner moves straight away and shows the death
            // message.
            RpcChangePos(pos);
    }
     [ClientRpc]
    void RpcChangePos(Vector3 position){
        if(isLocalPlayer){
            transform.position = position;
            showDeathText();
        }
    }
     [ClientRpc]
    void RpcHurtFX(){
        if(isLocalPlayer){
            pdata.hurtFxBackground.color = new Color(1,1,1,1);
            AudioSource.PlayClipAtPoint(damageSFX,transform.position);
        }
    }

    public void showDeathText(){
        StartCoroutine(deathTxt());
    }
    public IEnumerator deathTxt(){
        WWW lossPerc = new WWW("http://game-server.example/orbitmmo/settingpercentageloss.php");
        yield return lossPerc;
       pdata.deathText.text = "Your ship has been destroyed, Player who destroyed have got " + lossPerc.text + "% of your temporal balance";
        pdata.deathMsg.showUp();
    }

    /// <summary>
    /// Takes a percentage from the server and moves that share of this ship's temp balance to the
    /// killer. Example: temp balance 250 with a reply of "20" gives RoundToInt(2.5 × 20) = 50, so
    /// 200 stays and the killer gains 50 and one kill.
    /// </summary>
    IEnumerator lossCryptoOnDestroy(GameObject target){
        WWW lossPerc = new WWW("http://game-server.example/orbitmmo/settingpercentageloss.php");
        yield return lossPerc;
        Debug.Log("Player  losses :" + lossPerc.text);
        int tBal = int.Parse(Encryptor.decrypt(tempCrypto));
        int loss = Mathf.RoundToInt((tBal/100f) * float.Parse(lossPerc.text));
         tBal -= loss;
         tempCrypto = Encryptor.encrypt(tBal.ToString());
         target.GetComponent<player>().addCrypto(loss);
         target.GetComponent<player>().addPlayer();
         if(isServer){
            updateBalanceOnServer(crypto,tempCrypto);
         }else{
            CmdUpdateBalanceOnServer(crypto, tempCrypto);
         }

    }
    void addPlayer(){
         int pl = int.Parse(Encryptor.decrypt(playersDestroyed));
            pl ++;
       playersDestroyed = Encryptor.encrypt(pl.ToString());
    }
    /// <summary>
    /// Posts all stats about once a second, plus the time the request takes, as soon as health has
    /// loaded. Each field must decode to an integer, or int.Parse throws and the loop stops.
    /// </summary>
    IEnumerator savePlayerData(){
        while(true){
            if(health.Length > 0){
                WWWForm wwwForm = new WWWForm();
                wwwForm.AddField("name", pname);
                wwwForm.AddField("balance", int.Parse(Encryptor.decrypt(crypto)));
                wwwForm.AddField("temp_balance", int.Parse(Encryptor.decrypt(tempCrypto)));
                wwwForm.AddField("shiphealth", int.Parse( Encryptor.decrypt(health)));
                wwwForm.AddField("total_asteroids_destroyed", int.Parse(Encryptor.decrypt(asteroidsDestroyed)));
                wwwForm.AddField("total_enemy_destroyed",  int.Parse(Encryptor.decrypt(playersDestroyed)));
                WWW req = new WWW("http://game-server.example/orbitmmo/updateplayerstats.php", wwwForm);
                yield return req;
                Debug.Log("Save data return;" + req.text);
            }
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Banks the temp balance into the main balance. For example, 500 and 300 become 800 and 0. It
    /// then asks the server to accept the new values and refill health to 100.
    /// </summary>
    public void savePointActivity(){
        int bal = int.Parse(Encryptor.decrypt(crypto));
            int temp_bal =int.Parse(Encryptor.decrypt(tempCrypto));
        if(temp_bal > 0){
            int nbal = bal + temp_bal;
            crypto = Encryptor.encrypt(nbal.ToString());
            tempCrypto = Encryptor.encrypt("0");
            pdata.savePointPopup.showUp();
        }else{
            pdata.saveNoPointsPopup.showUp();
        }
        AudioSource.PlayClipAtPoint(savePointSFX, transform.position);

        CmdUpdateBalanceOnServer(crypto,tempCrypto);
        CmdRefillHealth();
    }
    /// <summary>
    /// The server accepts a balance update only if the new main balance equals its own main plus
    /// temp total and the new temp balance is "0". Example: with 500 and 300 stored, the update
    /// must decode to "800" and "0".
    /// </summary>
    [Command]
    void CmdUpdateBalanceOnServer(string _crypto, string _tempCrypto){
        int total = int.Parse(Encryptor.decrypt(crypto)) + int.Parse(Encryptor.decrypt(tempCrypto));
        if(Encryptor.decrypt(_crypto) == total.ToString() && Encryptor.decrypt(_tempCrypto) == "0"){
            updateBalanceOnServer(_crypto, _tempCrypto);
        }
    }
    void updateBalanceOnServer(string _crypto, string _tempCrypto){
        crypto = _crypto;
        tempCrypto = _tempCrypto;
    }
    [Command]
    void CmdRefillHealth(){
        health = Encryptor.encrypt("100");
    }



    /// <summary>
    /// Rebuilds the list of other ships every frame and keeps the closest one within targetMaxDist.
    /// If none is in range, distToPlayer stays float.MaxValue.
    /// </summary>
    void getNearestPlayer(){
        players = new List<player>();
        foreach(player p in FindObjectsOfType<player>()){
            if(p != this){
                players.Add(p);
            }
        }
        float dist = float.MaxValue;
        player cp = null;
        foreach(player p in players){
           float d = Vector2.Distance(transform.position, p.transform.position);
           if(d<dist && d < targetMaxDist){
               cp = p;
               dist = d;
           }
        }
        distToPlayer = dist;
        if(cp != null){
            // The RPC is sent only when the target or its type changes, not every frame.
            if(nearestPlayer != cp.gameObject || curTarget != targets.enemy){
            RpcFocusEnemy(cp.gameObject);
            nearestPlayer = cp.gameObject;
            Debug.Log("FOCUS ENEMY");
            curTarget = targets.enemy;
            }
        }else{
            // Asteroids are only considered when no player is in range, so players take priority.
            getNearestAsteroid();
        }
    }
    void getNearestAsteroid(){
        asteroids = new List<pickupItem>();
        foreach(pickupItem ast in FindObjectsOfType<pickupItem>()){
            if(ast != this){
                asteroids.Add(ast);
            }
        }
        float dist = float.MaxValue;
        pickupItem cp = null;
        foreach(pickupItem p in asteroids){
           float d = Vector2.Distance(transform.position, p.transform.position);
           if(d<dist && d < targetMaxDist){
               cp = p;
               dist = d;
           }
        }
        distToAsteroid = dist;
        if(cp != null){
            if(nearestAsteroid != cp.gameObject || curTarget != targets.asteroid){
            RpcFocusAsteroid(cp.gameObject);
            curTarget = targets.asteroid;
            nearestAsteroid = cp.gameObject;
            Debug.Log("FOCUS ASTEROID");
            }
        }else{
            deselectTarget();
        }

    }

    /// <summary>
    /// The server clears the target and tells the owner. An owning client that is not the server
    /// has to ask through a command instead.
    /// </summary>
    void deselectTarget(){
        if(isServer){
            curTarget = targets.None;
            RpcDeselctTarget();
        }else{
            if(isLocalPlayer){
                CmdDeselectTarget();
            }
        }
    }
    [Command]
    void CmdDeselectTarget(){
        curTarget = targets.None;
        RpcDeselctTarget();
    }
    [ClientRpc]
    void RpcDeselctTarget(){
        if(isLocalPlayer){
            curTarget = targets.None;
        }
    }
    /// <summary>
    /// Without a target, the sprite faces along this frame's movement, turned 90 degrees. With a
    /// target, it snaps to face from the target toward the ship, turned 90 degrees.
    /// </summary>
    void updateRotation(){
         Vector3 dir = prevPos - transform.position;
        float rot = Mathf.Atan2(dir.y,dir.x)*Mathf.Rad2Deg;
        defRot = Quaternion.Lerp(sprite.transform.rotation,Quaternion.AngleAxis(rot+90,Vector3.forward),rotSmooth);
        if(curTarget == targets.enemy){
            Vector3 dir1 = transform.position - nearestPlayer.transform.position;
            float rot1 = Mathf.Atan2(dir1.y,dir1.x)*Mathf.Rad2Deg;
            sprite.transform.rotation = Quaternion.Lerp(sprite.transform.rotation, Quaternion.AngleAxis(rot1+90,Vector3.forward),rotSmooth);
            sprite.transform.rotation = Quaternion.AngleAxis(rot1+90,Vector3.forward);
        }else if(curTarget == targets.asteroid){
            Vector3 dir1 = transform.position - nearestAsteroid.transform.position;
            float rot1 = Mathf.Atan2(dir1.y,dir1.x)*Mathf.Rad2Deg;
            sprite.transform.rotation = Quaternion.Lerp(sprite.transform.rotation, Quaternion.AngleAxis(rot1+90,Vector3.forward),rotSmooth);
            sprite.transform.rotation = Quaternion.AngleAxis(rot1+90,Vector3.forward);
        }else{
            sprite.transform.rotation = defRot;
        }
    }

    /// <summary>
    /// Runs only on the owner. It keeps the target panel in step with curTarget and drops the
    /// target when the object is gone or moves past targetMaxDist.
    /// </summary>
    void updateTargetInfo(){
        switch(curTarget){
            case targets.asteroid:
                pdata.asteroidBox.SetActive(true);
                pdata.enemyBox.SetActive(false);
                if(nearestAsteroid == null){
                    deselectTarget();
                    Debug.LogError("Asteroid was null to focus");
                    break;
                }
                pickupItem pickup = nearestAsteroid.GetComponent<pickupItem>();
                if(pickup != null){
                    
                    if(Vector2.Distance(transform.position, pickup.transform.position) > targetMaxDist){
                        
                        deselectTarget();
                        Debug.LogError("Asteroid is too far, ignore it, DIST : " + Vector2.Distance(transform.position, pickup.transform.position));
                        break;
                    }
                    pdata.asteroidHealthBar.localScale = new Vector2(pickup.health / 100f,1);
                    pdata.targetIndicator.position = pickup.transform.position;
                    // A reward is shown only when the decoded hasReward text contains "1".
                    if(Encryptor.decrypt(pickup.hasReward).Contains("1")){
                        pdata.rewardTxt.text = Encryptor.decrypt(pickup.reward);
                    }else{
                        pdata.rewardTxt.text = "No reward available";
                    }
                }else{
                    
                    deselectTarget();
                    Debug.LogError("Asteroid was null to focus");
                }
                
                break;
                case targets.enemy :
                 pdata.asteroidBox.SetActive(false);
                pdata.enemyBox.SetActive(true);
                if(nearestPlayer == null){
                    deselectTarget();
                    break;
                }
                player p = nearestPlayer.GetComponent<player>();
                 if(p != null){
                    
                    if(Vector2.Distance(transform.position, p.transform.position) > targetMaxDist){
                        
                        deselectTarget();
                        break;
                    }
                   
                    pdata.enemyHealthBar.localScale = new Vector2(float.Parse(Encryptor.decrypt(p.health))/ p.maxHealth ,1);
                    pdata.targetIndicator.position = p.transform.position;
                    pdata.enemynameTxt.text= p.pname;
                    pdata.enemyAsteroidDestroyedTxt.text = Encryptor.decrypt(p.asteroidsDestroyed);
                    pdata.enemyPlayerDestroyedTxt.text = Encryptor.decrypt(p.playersDestroyed);
                }else{
                    
                    deselectTarget();
                }
                
                break;
                case targets.None:
                 pdata.asteroidBox.SetActive(false);
                 pdata.enemyBox.SetActive(false);
                 // Puts the indicator at the fixed point (1000,1000) when nothing is targeted.
                 pdata.targetIndicator.position = new Vector2(1000,1000);
                 break;
        }
    }

    #region Asteroid Collecting
    [Server]
    void CmdAddAsteroid(string rewarded, string reward){
        _addAsteroid(rewarded,reward);
    }
    /// <summary>
    /// Adds one to the asteroid count and, when the decoded rewarded text contains "1", adds the
    /// decoded reward to the temp balance.
    /// </summary>
    public void _addAsteroid(string rewarded, string reward){
        int ast = int.Parse(Encryptor.decrypt(asteroidsDestroyed));
                ast ++;
                
                asteroidsDestroyed = Encryptor.encrypt(ast.ToString());
                if(Encryptor.decrypt(rewarded).Contains("1")){
                    addCrypto(int.Parse(Encryptor.decrypt(reward)));
                }
    }
     [ClientRpc]
    public void RpcPickupItem(string rewarded, string reward){
        collectPickupItem(rewarded, reward);
    }

    public void collectPickupItem(string rewarded, string reward){
        if(isServer){
            Debug.Log("asteroids++, checking reward");
            _addAsteroid(rewarded,reward);
        }else{
            CmdAddAsteroid(rewarded,reward);
        }
    }


  
    /// <summary>
    /// Adds to the temp balance, not the main one; only savePointActivity moves it into the main
    /// balance.
    /// </summary>
    public void addCrypto(int amnt){
        
            int tempbal = int.Parse(Encryptor.decrypt(tempCrypto));
            tempbal+= amnt;
            tempCrypto = Encryptor.encrypt(tempbal.ToString());
            CmdUpdateBalanceOnServer(crypto, tempCrypto);
        
    }

    #endregion


    #region Shooting
    /// <summary>
    /// Server-side fire loop: the timer grows every frame, and a shot is fired only while shooting
    /// is set and the timer has passed nextBulletWaitTime, then it resets to 0. Spawning with
    /// connectionToClient gives the bullet to this ship's owner.
    /// </summary>
    void checkAndShoot(){
        bulletTimer+= Time.deltaTime;
        if(shooting && bulletTimer > nextBulletWaitTime){
            GameObject go = Instantiate(bulletPref, 
            bulletSpawnPos.position, bulletSpawnPos.rotation);
            go.GetComponent<bullet>().playerGO = this.gameObject;
            NetworkServer.Spawn(go, connectionToClient);
            bulletTimer = 0;
        }
    }
    [Command]
    void CmdSpawnBullet(GameObject player,Vector3 pos, Quaternion rot){
       GameObject go = Instantiate(bulletPref,pos,rot);
        go.GetComponent<bullet>().playerGO = this.gameObject;
        NetworkServer.Spawn(go,connectionToClient);
    }
    [Command]
    void CmdSpawnBullet1(GameObject go){
        NetworkServer.Spawn(go,connectionToClient);
    }
    [Command]
    void CmdCallFire(Vector3 position, Quaternion rotation){
        // The server makes its own copy, and every other connection gets one through TargetFire;
        // the caller is skipped.
        Instantiate(bulletPref, position, rotation);
        foreach(KeyValuePair<int,NetworkConnectionToClient> conn in NetworkServer.connections){
                if(conn.Value.connectionId != connectionToClient.connectionId){
                    TargetFire(conn.Value, position, rotation);
                }
            }
    }
    [TargetRpc]
    void TargetFire(NetworkConnection conn, Vector3 position, Quaternion rotation){
        // The host already made its copy in CmdCallFire, so it does not make a second one.
        if(isServer){
            return;
        }
        Instantiate(bulletPref, position, 
            rotation);
    }

    public void shootBtnDown(){
        CmdShootBtnDown();
    }
    [Command]
    void CmdShootBtnDown(){
        shooting = true;
        // If the timer reads exactly 0, it is set to the wait time so the next frame's increment
        // passes the limit and the first shot fires at once. With a wait of 0.5, the timer becomes
        // 0.5 and then about 0.516.
        if(bulletTimer == 0){
            bulletTimer = nextBulletWaitTime;
        }
    }

    public void shootBtnUp(){
        CmdShootBtnUp();
    }
    [Command]
    void CmdShootBtnUp(){
        shooting = false;
    }
    #endregion
}
