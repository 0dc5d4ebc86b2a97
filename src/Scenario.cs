using UnityEngine;

/// <summary>
/// Stored scenario progress.
/// </summary>
public class Scenario {
    public string id;
    public string startState;    // 시나리오 상태
    public int currProcess; // 시나리오가 저장 중일 때 진행도

    public Scenario() {

    }
}
