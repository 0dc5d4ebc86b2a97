/*
 * Drives the enemy side of a PvP stage from the opponent's saved board. InitStage builds or reuses
 * a UIVirtualBoard for that board. CreateMapEffect spawns the enemy boss at the opponent's level.
 * StartStage and ExitStage start and stop the board, so InitStage must run before either of them.
 */
using UnityEngine;

public class BoardEnemyController : EnemyController {

    public UIVirtualBoard enemyBoard;

    public BoardEnemyController() {
    }

    /// <summary>
    /// Null both when no controller exists and when the current one is another EnemyController
    /// subtype, because of the as-cast.
    /// </summary>
    public static BoardEnemyController bInstance {
        get {
            EnemyController controller = EnemyController.instance;
            if (controller != null) {
                return controller as BoardEnemyController;
            }
            return null;
        }
    }

    public User enemyUser {
        get {
            return PvPManager.instance.opponentUser;
        }
    }

    public override void InitStage (Stage stageInfo, int availableUnitCount = 0) {
        mode = EnemyMode.VirtualBoard;

        Board board = this.enemyUser.pvpBoard;

        // The board is built only once. Later calls reuse it and only re-run Init with the current
        // opponent board.
        if (enemyBoard == null) {
            // The new object sits at a local x of twice the screen width. Its UIBoard is replaced
            // by a UIVirtualBoard set from it through CopyFrom, and then the UIBoard is destroyed.
            GameObject newBoard = ObjectManager.instance.CreateBoardObject(board, UIManager.instance.uiRoot.transform);
            newBoard.transform.localPosition = new Vector3(Screen.width * 2, 0, 0);
            UIBoard ui = newBoard.GetComponent<UIBoard>();
            
            enemyBoard = newBoard.AddComponent<UIVirtualBoard>();
            enemyBoard.CopyFrom(ui);
            enemyBoard.team = Team.Enemy;
            
            
            Destroy(ui);
        }
        enemyBoard.Init(board, true);
        this.timeIsOver = false;
    }

    public override void CreateMapEffect() {
        base.CreateMapEffect ();
        
        // Unit900 is the same number as User.enemyPortalUnitNo, and its level follows the
        // opponent's.
        UIUnit boss = UnitManager.instance.CreateUnit("Unit900", StageUIManager.realInstance.GetBossLocation(Team.Enemy), Team.Enemy, false, true);
        boss.level = this.enemyUser.level;
    }

    public override void StartStage () {
        enemyBoard.StartBoard();
        
    }

    public override void PauseStage () {
    }

    public override void ResumeStage () {
    }

    public override void ExitStage() {
        enemyBoard.StopBoard();
    }
}
