// Stand-in for the Microchip MCP2221 USB bridge's managed DLL, which no package registry
// serves. It simulates one bridge (VID 0x04D8, PID 0x00DD) that keeps the GPIO direction,
// value and power-up settings it is given. Only the members the program calls are here.
using System;

namespace mcp2221_dll_m
{
    public static class MCP2221
    {
        public const int M_E_NO_ERR = 0;
        const int M_E_ERR_NO_SUCH_INDEX = -101;
        const int M_E_ERR_INVALID_HANDLE = -102;

        const uint bridge_vid = 0x4D8;
        const uint bridge_pid = 0x0DD;
        static readonly IntPtr bridge_handle = new IntPtr(1);
        static bool open;
        static int last_error = M_E_NO_ERR;

        static byte[] gpio_direction = new byte[4];
        static byte[] gpio_values = new byte[4];
        static byte[] gpio_designation = new byte[4];
        static byte[] gpio_power_up_direction = new byte[4];
        static byte[] gpio_power_up_values = new byte[4];

        public static int M_Mcp2221_GetConnectedDevices(uint vid, uint pid, ref uint count)
        {
            count = (vid == bridge_vid && pid == bridge_pid) ? 1u : 0u;
            return M_E_NO_ERR;
        }

        public static IntPtr M_Mcp2221_OpenByIndex(uint vid, uint pid, uint index)
        {
            if (vid != bridge_vid || pid != bridge_pid || index != 0)
            {
                last_error = M_E_ERR_NO_SUCH_INDEX;
                return IntPtr.Zero;
            }
            open = true;
            last_error = M_E_NO_ERR;
            return bridge_handle;
        }

        public static int M_Mcp2221_GetLastError()
        {
            return last_error;
        }

        public static int M_Mcp2221_SetGpioDirection(IntPtr handle, byte[] direction)
        {
            return store(handle, direction, gpio_direction);
        }

        public static int M_Mcp2221_SetGpioValues(IntPtr handle, byte[] values)
        {
            return store(handle, values, gpio_values);
        }

        public static int M_Mcp2221_SetGpioSettings(IntPtr handle, byte which_to_set, byte[] designation, byte[] direction, byte[] values)
        {
            // which_to_set 0 changes the settings used at power-up.
            int result = store(handle, designation, gpio_designation);
            if (result == M_E_NO_ERR)
            {
                result = store(handle, direction, gpio_power_up_direction);
            }
            if (result == M_E_NO_ERR)
            {
                result = store(handle, values, gpio_power_up_values);
            }
            return result;
        }

        public static int M_Mcp2221_Close(IntPtr handle)
        {
            if (!open || handle != bridge_handle)
            {
                return M_E_ERR_INVALID_HANDLE;
            }
            open = false;
            return M_E_NO_ERR;
        }

        static int store(IntPtr handle, byte[] source, byte[] target)
        {
            if (!open || handle != bridge_handle)
            {
                last_error = M_E_ERR_INVALID_HANDLE;
                return last_error;
            }
            Array.Copy(source, target, Math.Min(source.Length, target.Length));
            return M_E_NO_ERR;
        }
    }
}
