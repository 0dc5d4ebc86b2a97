/// <summary>
/// Message and Alert both show one button and differ only in its label. OKCancel adds a second
/// button.
/// </summary>
public enum UIPopupType
{
    Message,        // 메시지만 띄우는 용도 (메시지만 출력, 버튼 1개 확인) 
    Alert,          // 경고하는 용도 (메시지만 출력, 버튼 1개 닫기) 
    OKCancel,       // 버튼 2개 확인, 취소
}
